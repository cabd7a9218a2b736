// Stand-in for 2D Toolkit (tk2d): the UI camera with its raycast mask, and the UI item that raises
// its events when the host clicks it (SimulateClick stands in for a touch that goes down and up).
using System;
using UnityEngine;

namespace tk2d
{
	[RequireComponent(typeof(Camera))]
	public class tk2dUICamera : MonoBehaviour
	{
		LayerMask raycastLayerMask = -1;

		public LayerMask FilteredMask
		{
			get { return raycastLayerMask; }
		}

		public void AssignRaycastLayerMask(LayerMask mask)
		{
			raycastLayerMask = mask;
		}
	}

	public class tk2dUIItem : MonoBehaviour
	{
		public event Action OnDown;
		public event Action OnUp;
		public event Action OnClick;
		public event Action OnRelease;
		public event Action<tk2dUIItem> OnClickUIItem;

		bool isPressed;

		// A touch reaches the item only while it is enabled, active, and on a layer that some enabled UI
		// camera both draws and takes in by its raycast mask (any layer when there is no UI camera).
		bool CanBeHit()
		{
			if (!enabled || !gameObject.activeInHierarchy)
			{
				return false;
			}
			tk2dUICamera[] cameras = FindObjectsOfType<tk2dUICamera>();
			if (cameras.Length == 0)
			{
				return true;
			}
			foreach (tk2dUICamera cam in cameras)
			{
				Camera view = cam.GetComponent<Camera>();
				if (cam.enabled && view.enabled && (view.cullingMask & cam.FilteredMask.value & (1 << gameObject.layer)) != 0)
				{
					return true;
				}
			}
			return false;
		}

		// Down, then up over the item: OnDown, OnUp, OnClick with OnClickUIItem, and OnRelease.
		// A handler that disables the item or calls Exit during the press cancels the click.
		public bool SimulateClick()
		{
			if (!SimulateDown())
			{
				return false;
			}
			SimulateUp();
			return true;
		}

		// A touch that goes down and stays: OnDown now, the rest at SimulateUp.
		public bool SimulateDown()
		{
			if (!CanBeHit())
			{
				return false;
			}
			isPressed = true;
			if (OnDown != null)
			{
				OnDown();
			}
			return true;
		}

		public void SimulateUp()
		{
			bool click = isPressed && CanBeHit();
			Exit();
			if (click)
			{
				if (OnClick != null)
				{
					OnClick();
				}
				if (OnClickUIItem != null)
				{
					OnClickUIItem(this);
				}
			}
			if (OnRelease != null)
			{
				OnRelease();
			}
		}

		// Ends the press without a click.
		public void Exit()
		{
			if (!isPressed)
			{
				return;
			}
			isPressed = false;
			if (OnUp != null)
			{
				OnUp();
			}
		}
	}

	public class tk2dUIToggleButton : MonoBehaviour
	{
		public tk2dUIItem uiItem;

		bool isOn;

		public bool IsOn
		{
			get { return isOn; }
			set { isOn = value; }
		}

		void OnEnable()
		{
			if (uiItem == null)
			{
				uiItem = GetComponent<tk2dUIItem>();
			}
			if (uiItem != null)
			{
				uiItem.OnClick += Toggle;
			}
		}

		void OnDisable()
		{
			if (uiItem != null)
			{
				uiItem.OnClick -= Toggle;
			}
		}

		void Toggle()
		{
			IsOn = !IsOn;
		}
	}

	public class tk2dUIUpDownButton : MonoBehaviour
	{
		public tk2dUIItem uiItem;
		public GameObject upStateGO;

		void Awake()
		{
			if (uiItem == null)
			{
				uiItem = GetComponent<tk2dUIItem>();
			}
		}
	}

	public class tk2dUIDragItem : MonoBehaviour
	{
	}
}
