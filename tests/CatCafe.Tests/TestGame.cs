using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using CatCafe.Injection;
using CatCafe.Managers;
using CatCafe.UI;
using GameServerStandIn;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Zenject;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace CatCafe.Tests
{
    /// <summary>
    /// Builds the game as the example host does: a fresh frame loop, its own data folder, the
    /// stand-in game server and the game's installer, with the login and main scenes registered.
    /// </summary>
    public sealed class TestGame : IDisposable
    {
        public readonly DiContainer Container = new DiContainer();
        public readonly StandInGameServer Server;
        public readonly GameLoadManager Load;
        public readonly string DataPath;
        public readonly GlobalSettings Settings;
        public GameManager GameManager;
        public bool AcceptPrivacyTerms = true;

        /// <param name="relaunchOf">A game whose data folder and server the new launch keeps.</param>
        public TestGame(Action<GlobalSettings> configure = null, TestGame relaunchOf = null, bool startServer = true)
        {
            // The frame loop is reset before anything is registered, so no work from an earlier
            // game stays queued.
            HostLoop.Reset();
            Debug.Quiet = true;
            // A relaunch keeps the earlier game's folder, which lets saved data carry over.
            // Otherwise a new GUID-named temp folder is used.
            DataPath = relaunchOf?.DataPath ?? Path.Combine(Path.GetTempPath(), "catcafe-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(DataPath);
            Application.SetPersistentDataPath(DataPath);
            Server = relaunchOf?.Server ?? new StandInGameServer(FreePort());
            // A server reused from relaunchOf is not started again. With startServer false a new
            // server is created but never started.
            if (relaunchOf == null && startServer) Server.Start();

            var installer = new GameObject("GameInstaller").AddComponent<GameInstaller>();
            Settings = installer.Settings;
            Settings.PlatformServerUrl = Server.Url;
            // configure runs before InstallBindings, so bindings see the adjusted settings.
            configure?.Invoke(Settings);
            installer.Container = Container;
            installer.InstallBindings();

            Load = Get<GameLoadManager>();
            // AcceptPrivacyTerms is read each time the event fires, so a test can change it after
            // construction.
            Load.OnGDPRAcceptanceRequired += (sender, e) => { if (AcceptPrivacyTerms) e.OnAccepted(); };
            SceneManager.RegisterScene("LoginScene", () => Load.StartGameLoadSequence());
            SceneManager.RegisterScene("MainScene", () => GameManager = GameInstaller.BuildMainScene(Container));
        }

        public T Get<T>() => Container.Resolve<T>();

        public string AccountID => Get<PlayerAccountManager>().AccountID;

        /// <summary>Loads the login scene and runs frames until the main scene has started.</summary>
        public TestGame Start()
        {
            SceneManager.LoadScene("LoginScene");
            Assert.True(RunUntilStarted(), "the main scene did not start");
            return this;
        }

        /// <summary>
        /// Finishes when GameManager is set and the loading screen is hidden, or returns false
        /// after the 30f limit passed to RunUntil.
        /// </summary>
        public bool RunUntilStarted() =>
            HostLoop.RunUntil(() => GameManager != null && !Get<LoadingScreenUI>().IsShowing, 30f);

        public void Dispose()
        {
            HostLoop.Reset();
            // A relaunch shares its server, so disposing either game stops it for both.
            Server.Stop();
        }

        private static int FreePort()
        {
            // Binding to port 0 lets the OS choose a free port. The listener is stopped right away
            // so the server can bind that port.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }
    }
}
