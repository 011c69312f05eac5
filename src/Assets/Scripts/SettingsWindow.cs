/*
 * Shows the music, sound and notification switches as ON or OFF labels and flips the stored 0/1
 * values on click. It also opens outside pages and starts the purchase restore flow. Each toggle
 * calls OnEnable again to redraw the labels.
 */
using UnityEngine;

public class SettingsWindow : MonoBehaviour {

    public UILabel musicButtonLabel;
    public UILabel soundButtonLabel;
    public UILabel notificationsButtonLabel;
    public GameObject restoreButton;

    void OnEnable()
    {
        // The restore button is hidden on every redraw, so it stays off after a toggle as well.
        restoreButton.SetActive(false);
        musicButtonLabel.text = Account.Music == 1 ? I18n.GetString("ui.settings.ON") : I18n.GetString("ui.settings.OFF");
        soundButtonLabel.text = Account.Sound == 1 ? I18n.GetString("ui.settings.ON") : I18n.GetString("ui.settings.OFF");
        notificationsButtonLabel.text = Account.Notifications == 1 ? I18n.GetString("ui.settings.ON") : I18n.GetString("ui.settings.OFF");
    }

    public void OnSound()
    {
        // Any stored value other than 1 counts as off and flips to 1.
        Account.Sound = Account.Sound == 1 ? 0 : 1;
        OnEnable();
    }

    public void OnMusic()
    {
        Account.Music = Account.Music == 1 ? 0 : 1;
        OnEnable();
    }

    public void OnNotifications()
    {
        Account.Notifications = Account.Notifications == 1 ? 0 : 1;
        OnEnable();
    }

    /// <summary>
    /// Outside pages open through Application.OpenURL, which leaves the app's own state unchanged.
    /// </summary>
    public void SocialDiscord()
    {
        Application.OpenURL("https://discord.gg/examplestudio");
    }

    public void SocialFacebook()
    {
        Application.OpenURL("https://www.facebook.com/ExampleStudio/");
    }

    public void SocialTwitter()
    {
        Application.OpenURL("https://twitter.com/ExampleStudio");
    }

    public void SocialYoutube()
    {
        Application.OpenURL("https://www.youtube.com/c/ExampleStudio");
    }

    public void PrivacyPolicy()
    {
        Application.OpenURL("https://studio.example/privacy-policy/");
    }

    public void RestorePurchases()
    {
        GameController.Instance().iapManager.RestorePurchases();
    }
}
