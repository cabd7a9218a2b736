/*
 * Shows a promotion window for another app, filling its title, image and reward offer from
 * CPromoManager's PromoAppInfo each time the window starts to show. The install button opens the
 * app's URL, tells the manager the app is being installed and closes the window, and the later
 * button only closes it. Button handlers are attached in OnEnable and detached in OnDisable, so
 * they do not stack up over enable cycles.
 */
using UnityEngine;
using SolvoTix;

namespace TELRELOR
{
    public class CrossSellPromo : Window
    {
        [Space(10f)]
        public tk2dTextMesh title;
        public tk2dSpriteFromTexture image;
        public tk2dTextMesh offer;
        public tk2dUIItem installButton;
        public tk2dUIItem laterButton;

        /// <summary>
        /// Read again at every show start; null means no app to promote, which hides the install
        /// button and turns Install into a no-op.
        /// </summary>
        private SolvoTix.CPromoManager.AppInfo appInfo;

        public override void Awake()
        {
            base.Awake();

            Libs.Assert.IsAssigned(title);
            Libs.Assert.IsAssigned(image);
            Libs.Assert.IsAssigned(offer);
            Libs.Assert.IsAssigned(installButton);
            Libs.Assert.IsAssigned(laterButton);

            // The image stays hidden until a show start finds a texture for the promoted app.
            image.gameObject.SetActive(false);
        }

        public override void OnEnable()
        {
            base.OnEnable();

            installButton.OnClick += Install;
            laterButton.OnClick += Hide;
        }

        public override void OnDisable()
        {
            base.OnDisable();

            installButton.OnClick -= Install;
            laterButton.OnClick -= Hide;
        }

        public override void OnShowWindowStart()
        {
            base.OnShowWindowStart();

            appInfo = CPromoManager.Instance.PromoAppInfo;

            // With no app info, the title, image and offer keep whatever they showed before; only
            // the install button changes.
            if (appInfo == null)
            {
                installButton.gameObject.SetActive(false);
                return;
            }
            installButton.gameObject.SetActive(true);

            title.text = CTranslation.Instance.GetText("CrossSellPromo.InstallNewGame") + " " + appInfo.Name;
            title.ScaleToSize(650);

            Texture2D tex = appInfo.Image;
            if (tex != null)
            {
                image.texture = tex;
                image.gameObject.SetActive(true);
            }
            else
            {
                image.gameObject.SetActive(false);
            }

            // The reward is formatted with its sign and passed as the first argument of the
            // translated offer text.
            offer.text = CTranslation.Instance.GetText("CrossSellPromo.GetCoins", new object[] { Utils.GetNumberWithSign(gm.PromoAppReward) });
        }

        private void Install()
        {
            if (appInfo == null)
            {
                return;
            }

            // The URL is opened first, then the manager is told the app is installing, and only
            // then does the window close.
            Application.OpenURL(appInfo.Url);
            SolvoTix.CPromoManager.Instance.SetAppInstalling();
            Hide();
        }

        private void Hide()
        {
            ShowWindow(false);
        }

        public override void OnDestroy()
        {
            base.OnDestroy();

            title = null;
            image = null;
            offer = null;
            installButton = null;
            laterButton = null;
        }
    }
}
