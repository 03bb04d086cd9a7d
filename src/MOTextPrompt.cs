using UnityEngine;

/// <summary>
/// Text message with an action button and, when LaterStyle names one, a dismiss button beside it.
/// Subclasses name the styles and say what the action does; either button fades the message out.
/// </summary>
public class MOTextPrompt : MOTextOnly
{
	public float later_btn_x_origin;

	protected virtual string ActionStyle { get { return "ok"; } }
	protected virtual string LaterStyle { get { return null; } }

	public override void DrawMessage()
	{
		// The base opens the group, the buttons draw inside it, and DrawTooltips closes it.
		base.DrawMessage ();
		DrawButtons ();
		DrawTooltips ();
	}

	public override void DrawButtons()
	{
		if (LaterStyle != null) {
			// Two buttons sit 20 px apart on the centre line.
			this.ok_btn_x_origin = this.messageInfo.Width / 2f - this.btnWidth - 10f;
			this.later_btn_x_origin = this.messageInfo.Width / 2f + 10f;
			if (GUI.Button (new Rect (later_btn_x_origin, ok_btn_y_origin, btnWidth, btnHeight), new GUIContent (string.Empty, "NO HOVER"), LaterStyle)) {
				OnClick ();
			}
		}
		if (GUI.Button (new Rect (ok_btn_x_origin, ok_btn_y_origin, btnWidth, btnHeight), new GUIContent (string.Empty, "NO HOVER"), ActionStyle)) {
			if (!this.isMessageBeingRemoved) {
				// The action may open a panel, which hides messages; the fade-out still runs.
				MessageDisplayManager.forceMessageFadingOut = true;
				OnAction ();
			}
			OnClick ();
		}
		if (!GUIMasterManager.IsTooltipSetup ()) {
			GUIMasterManager.SetupToolTip (ok_btn_x_origin, ok_btn_y_origin + btnHeight, btnWidth, "NO HOVER");
		}
	}

	// Make override
	public virtual void OnAction()
	{
	}
}

public class MOFirstDiveIn : MOTextPrompt {}
public class MOLoginSuccess : MOTextPrompt {}
public class MOGalleryIntro : MOTextPrompt {}
public class MOInviteSent : MOTextPrompt {}
public class MOProUpgradeSuccess : MOTextPrompt {}

/// <summary>
/// Gift notice; "claim" claims the gift the poll found (AdditionalHashtableData), and the server's
/// answer adds the owned critter.
/// </summary>
public class MOGiftReceived : MOTextPrompt
{
	protected override string ActionStyle { get { return "claim"; } }

	public override void OnAction()
	{
		NetworkManager.ClaimGift (this.messageInfo.AdditionalHashtableData);
	}
}

public class MORegisterPrompt : MOTextPrompt
{
	protected override string ActionStyle { get { return "signup"; } }
	protected override string LaterStyle { get { return "later"; } }

	public override void OnAction()
	{
		GUIStateManager.OpenSignUp ();
	}
}

public class MOGuestLogin : MOTextPrompt
{
	protected override string ActionStyle { get { return "login"; } }
	protected override string LaterStyle { get { return "later"; } }

	public override void OnAction()
	{
		GUIStateManager.OpenLogin ();
	}
}

/// <summary>
/// Opens the store; buying happens there and stays with the server.
/// </summary>
public class MOPurchasePrompt : MOTextPrompt
{
	protected override string ActionStyle { get { return "store"; } }
	protected override string LaterStyle { get { return "later"; } }

	public override void OnAction()
	{
		GUIStateManager.OpenStore ();
	}
}

/// <summary>
/// Announces the sphere in metadata "travel": an owned one is travelled to, a locked one opens in
/// the store, as the travel widget does.
/// </summary>
public class MONewRelease : MOTextPrompt
{
	protected override string ActionStyle { get { return "travel"; } }
	protected override string LaterStyle { get { return "later"; } }

	public override void OnAction()
	{
		int sphere_id = JSONObject.LookupInt (this.messageInfo.Metadata, "travel");
		if (UserManager.MyUser.OwnsSphere (sphere_id)) {
			GUIStateManager.TravelToSphere (sphere_id);
		} else {
			GUIStateManager.OpenStoreToSphereItem (sphere_id);
		}
	}
}
