/*
 * Loads the game's art: sprite atlases, cat portraits and customer part sprites. The art is not
 * part of this repository, so each load hands on a blank placeholder sprite.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using CatCafe.Instances;
using UnityEngine;
using UnityEngine.UI;

namespace CatCafe.Managers
{
    public class ResourceManager
    {
        /// <summary>
        /// Sprites are cached by ID until UnloadCachedAssets runs, so repeated requests for the
        /// same ID hand back the same Sprite object.
        /// </summary>
        private readonly Dictionary<string, Sprite> _sprites = new Dictionary<string, Sprite>();

        public bool AtlasesCached { get; private set; }

        /// <summary>
        /// This coroutine yields one frame before setting AtlasesCached, so the flag is only true
        /// once the caller has run it to completion.
        /// </summary>
        public IEnumerator CacheSpriteAtlases()
        {
            yield return null;
            AtlasesCached = true;
        }

        public void GetCatPortraitIntoImage(string resourceTag, Image image)
        {
            image.sprite = GetSprite("CatPortraits/" + resourceTag);
        }

        /// <summary>
        /// Joins path and resource with a slash, so "Customers/Shirts" and "tee_body" give
        /// "Customers/Shirts/tee_body". The same ID is the cache key in GetSprite.
        /// </summary>
        public string GetCustomerPartBundleID(string path, string resource)
        {
            return path + "/" + resource;
        }

        public void GetCustomerPartIntoCustomerPartMixInstance(string path, string resource, CustomerPartMixInstance mix, Action<string> onLoaded)
        {
            string id = GetCustomerPartBundleID(path, resource);
            mix.SetSprite(GetSprite(id));
            // onLoaded runs synchronously, after the sprite is set, and receives the bundle ID.
            onLoaded?.Invoke(id);
        }

        public void UnloadCachedAssets()
        {
            // After clearing, the next request for any ID builds a new sprite, so sprites held
            // from before no longer match the cached ones.
            _sprites.Clear();
            AtlasesCached = false;
        }

        private Sprite GetSprite(string id)
        {
            // On a miss it creates a 1x1 texture named after the ID and a sprite covering it, with
            // the pivot at the centre.
            if (!_sprites.TryGetValue(id, out var sprite))
            {
                var texture = new Texture2D(1, 1) { name = id };
                sprite = Sprite.Create(texture, new Rect(0, 0, 1, 1), new Vector2(0.5f, 0.5f));
                _sprites[id] = sprite;
            }
            return sprite;
        }
    }
}
