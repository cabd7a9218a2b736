/*
 * A dialog window with a title, a message and either one OK button or OK and Cancel buttons.
 * InitDialog stores the texts, mode and callbacks, and it has to run before the window is enabled,
 * because OnEnable reads the mode to place the buttons and subscribes the click handlers that
 * OnDisable removes. Each callback is cleared after it runs, so it fires at most once per
 * InitDialog call.
 */
using System;
using TELRELOR;
using UnityEngine;
using tk2d;
using TMPro;
using Libs;

namespace TELRELOR
{
	public class DialogVindow : Window
	{
		public enum DialogVindowMode
		{
			ok,
			okCancel,
		};

		[Space(10)]
		public TextMeshSizedWithShadow title;
		public TextMeshSized message;

		[Space(10)]
		public tk2dUIItem okButton;
		public tk2dUIItem cancelButton;

		Action okAction;
		Action cancelAction;
		/// <summary>
		/// Set from hideOnOKButton; when false, OK leaves the window open with the OK button
		/// disabled.
		/// </summary>
		bool wannaHide = true;

		/// <summary>
		/// This default applies if OnEnable runs before any InitDialog call.
		/// </summary>
		DialogVindowMode mode = DialogVindowMode.okCancel;
		
		public override void Awake()
		{
			base.Awake();
			Assert.IsAssigned(title);
			Assert.IsAssigned(message);
			Assert.IsAssigned(okButton);
			Assert.IsAssigned(cancelButton);
		}	

		public void InitDialog(string tit, string mess, DialogVindowMode showMode, Action onOKAction, Action onCancelAction, bool hideOnOKButton = true)
		{
			title.Text = tit;
			message.Text = mess;

			wannaHide = hideOnOKButton;
			mode = showMode;
			okAction = onOKAction;
			cancelAction = onCancelAction;
		}

		public override void OnEnable()
		{
			base.OnEnable();

			// Both buttons are re-enabled on each show because the click handlers disable them to
			// block repeat clicks.
			okButton.enabled = true;
			cancelButton.enabled = true;

			switch(mode)
			{
			case DialogVindowMode.ok:
				// In ok mode the OK button is centred and Cancel is hidden; okCancel places the
				// two buttons 200 units to each side.
				okButton.gameObject.SetLocalPositionX(0);
				cancelButton.gameObject.Deactivate();
	            break;
			case DialogVindowMode.okCancel:
				okButton.gameObject.SetLocalPositionX(-200);
				cancelButton.gameObject.SetLocalPositionX(200);
				cancelButton.gameObject.Activate();
				break;
			}
			
			// These subscriptions are matched by the removals in OnDisable, so showing the window
			// again does not add the handlers twice.
			okButton.OnClick += ClickOK;
			cancelButton.OnClick += ClickCancel;
		}

		public override void OnDisable()
		{
			base.OnDisable();

			okButton.OnClick -= ClickOK;
			cancelButton.OnClick -= ClickCancel;
		}

		void ClickOK()
		{
			okButton.enabled = false;

			if(okAction != null)
			{
				okAction();
				okAction = null;
			}

			if(wannaHide)
				HideWindow();
		}

		void ClickCancel()
		{
			cancelButton.enabled = false;

			if(cancelAction != null)
			{
				cancelAction();
				cancelAction = null;
			}
			
			// Cancel always hides the window, whatever hideOnOKButton was.
			HideWindow();
		}

		public override void OnDestroy()
		{
			base.OnDestroy();

			okAction = null;
			cancelAction = null;
		}
	}
}
