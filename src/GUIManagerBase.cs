/*
 * Gives every screen manager a shared set of twelve GUIFader instances, one per panel or prompt,
 * and advances all of them each physics step in FixedUpdate. GUIMasterManager uses a component of
 * this type as its current UI object and calls PelranoOnGUI on it from its own OnGUI.
 */
using UnityEngine;

public class GUIManagerBase : MonoBehaviour
{
    protected GUIFader globalFader = new GUIFader();
    protected GUIFader fullscreenFrameFader = new GUIFader();
    protected GUIFader feedPanelFader = new GUIFader();
    protected GUIFader cinematicInviteFader = new GUIFader();
    protected GUIFader whaleDonationPanelFader = new GUIFader();
    protected GUIFader tutorialPanelFader = new GUIFader();
    protected GUIFader famousUserPanelFader = new GUIFader();
    protected GUIFader updateUserInfoPanelFader = new GUIFader();
    protected GUIFader loginSignupPanelFader = new GUIFader();
    protected GUIFader invitePanelFader = new GUIFader();
    protected GUIFader clickPromptFader = new GUIFader();
    protected GUIFader firstDiveInPromptFader = new GUIFader();

    /// <summary>
    /// Empty here. GUIMasterManager calls it on every OnGUI event while the GUI is not hidden, so
    /// an override must handle Layout as well as Repaint events.
    /// </summary>
    public virtual void PelranoOnGUI()
    {
    }

    /// <summary>
    /// A subclass that overrides this must call base.FixedUpdate(), or none of the twelve faders
    /// will advance.
    /// </summary>
    public virtual void FixedUpdate()
    {
        globalFader.FixedUpdate();
        fullscreenFrameFader.FixedUpdate();
        feedPanelFader.FixedUpdate();
        cinematicInviteFader.FixedUpdate();
        whaleDonationPanelFader.FixedUpdate();
        tutorialPanelFader.FixedUpdate();
        famousUserPanelFader.FixedUpdate();
        updateUserInfoPanelFader.FixedUpdate();
        loginSignupPanelFader.FixedUpdate();
        invitePanelFader.FixedUpdate();
        clickPromptFader.FixedUpdate();
        firstDiveInPromptFader.FixedUpdate();
    }
}
