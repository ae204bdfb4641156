/*
 * Sends pointer input to the injected reward container: each drag passes the vertical distance
 * from the press point, release passes zero, and fast-forward is requested only if no drag
 * followed the last press.
 */
using Zenject;
using UnityEngine;
using DG.Tweening;
using Talbefen;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace CatCafe.UI.Delivery
{
	public class DeliveryRewardFastForwardButtron :MonoBehaviour, IPointerDownHandler, IDragHandler, IPointerUpHandler
	{
		Vector2 _startPosition = Vector2.zero;
		DeliveryRewardContainer _deliveryRewardContainer;
		bool _dragging;


		[Inject]
		void Initialise(DeliveryRewardContainer deliveryRewardContainer)
		{
			_deliveryRewardContainer = deliveryRewardContainer;
		}

		public void FastForwardRewardCard ()
		{
			if(!_dragging)
				_deliveryRewardContainer.FastForwardCard = true;
		}

		public void OnPointerDown (PointerEventData eventData)
		{
			_dragging = false;
			_startPosition = eventData.position;
		}

		public void OnDrag (PointerEventData eventData)
		{
			_dragging = true;
			// Positive when the pointer has moved down, e.g. press at y 300 and pointer now at 250
			// gives 50.
			var dragDistance = _startPosition.y -eventData.position.y;

			_deliveryRewardContainer.HandleDrag (dragDistance);
		}

		public void OnPointerUp (PointerEventData eventData)
		{
			// _dragging stays true until the next press, so a click that ends a drag skips
			// nothing.
			_deliveryRewardContainer.HandleDrag (0f);
		}
	}
}
