/*
 * Controls a shop button that offers a rewarded video, limited to ConfigGame.shopVideoNumAds views
 * per day. The daily count is kept in Storage under shopAds as "1|date|count". CheckSave deletes
 * that entry when the saved day differs from today, and LoadNumberOfViewedShopAds reads the count
 * back; both run on Awake and on every OnEnable. Update polls every 60 frames and switches the
 * button on or off from the count and ad availability. A click asks AdManager for a shop video,
 * and AdManager events, subscribed only while enabled, raise the count and request a brick bonus
 * from the server.
 */
using SolvoTix;
using System;
using Libs;
using ModUI;
using P31RestKit;
using UnityEngine;

namespace TELRELOR
{
    /// <summary>
    /// Класс кнопки reward video shop во всплывающемм окне в shop.cs.
    /// </summary>
    public class RewardedVideoShop : MonoBehaviourGM
    {
        /// <summary>
        /// Кнопка rewards video shop.
        /// </summary>
        [Space(10)]
        public tk2dUIItem buttonRewShop;

        public Highlight highlight;

        /// <summary>
        /// фон кнопки rewards video shop.
        /// </summary>
        [Space(10)]
        public tk2dSlicedSprite buttonSprite;

        public tk2dTextMesh textMesh;

        /// <summary>
        /// Количество просмотренных реклам в магазине.
        /// </summary>
        private int numberOfViewedAds;

        /// <summary>
        /// Starts with the button disabled, so it only appears once Update confirms that a video is
        /// available and the daily limit is not reached.
        /// </summary>
        private void Awake()
        {
            // Проверяем ссылки.
            Assert.IsAssigned(buttonRewShop);
            Assert.IsAssigned(buttonSprite);
            Assert.IsAssigned(textMesh);
            Assert.IsAssigned(highlight);
            // Убираем кнопку времени ожидания.
            WannaDeactivate();
            // Проверяем есть ли сохранение.
            if (Storage.HasKey("shopAds"))
            {
                // Проверяем сохранение.
                CheckSave();
                // Считываем количество просмотренных реалм в магазине.
                LoadNumberOfViewedShopAds();
            }
        }

        private void Start()
        {
            // Сбрасываем  scale.
            SetDefaultScale();
        }

        private void Update()
        {
            // Only every 60th frame queries ad availability, so the button can lag behind the real
            // state by up to 59 frames.
            if (Time.frameCount % 60 != 0)
            {
                return;
            }

            // Проверяем количество просмотренных реклам в магазине и наличие рекламы.
            if (numberOfViewedAds < ConfigGame.shopVideoNumAds && AdManager.Instance.IsRewardedVideoAvailable())
            {
                // Отображаем кнопку.
                WannaActivate();
            }
            else
            {
                // Убираем кнопку.
                WannaDeactivate();
            }
        }

        private void OnEnable()
        {
            // Reloading here picks up views counted while the object was disabled, and drops the
            // saved count when the day has changed.
            if (Storage.HasKey("shopAds"))
            {
                // Проверяем сохранение.
                CheckSave();
                // Считываем количество просмотренных реалм в магазине.
                LoadNumberOfViewedShopAds();
            }
            // Подключаем индикатор для кнопки.
            if (buttonRewShop.enabled)
            {
                // The pulse is started here only when the button is already active; otherwise
                // WannaActivate starts it later.
                highlight.StartEffect(HighlightMode.pulse);
            }

            buttonRewShop.OnClick += ClickVideoAdShop;
            AdManager.Instance.OnRewardVideoRewarded += OnRewardVideoRewarded;
            AdManager.Instance.OnRewardVideoFailed += OnRewardVideoFailed;
            AdManager.Instance.OnRewardVideoClosed += OnRewardVideoClosed;
            SetDefaultScale();
        }

        private void OnDisable()
        {
            buttonRewShop.OnClick -= ClickVideoAdShop;
            // The AdManager events are unsubscribed only while the AdManager still exists. The
            // button's own click handler is always removed.
            if (!AdManager.IsNull)
            {
                AdManager.Instance.OnRewardVideoRewarded -= OnRewardVideoRewarded;
                AdManager.Instance.OnRewardVideoFailed -= OnRewardVideoFailed;
                AdManager.Instance.OnRewardVideoClosed -= OnRewardVideoClosed;
            }
            SetDefaultScale();
        }

        /// <summary>
        /// Requires the shopAds entry to exist with at least two tokens, because tokens[1] is
        /// parsed as the save date.
        /// </summary>
        private void CheckSave()
        {
            // Считываем информацию из сохранения.
            String[] tokens = Storage.GetString("shopAds", string.Empty).Split('|');
            // Считываем дату.
            DateTime savedDate = DateTime.Parse(tokens[1]);
            DateTime nowDate = Utils.Now();
            TimeSpan timespanToday = new TimeSpan(nowDate.Ticks);
            // TimeSpan.Days over a tick count gives whole days since DateTime.MinValue, so the two
            // values differ exactly when the dates fall on different calendar days. For example,
            // 23:59 and 00:01 the next day differ by one, although only two minutes passed.
            TimeSpan timespanSave = new TimeSpan(savedDate.Ticks);
            // Проверяем на наличие сохранение количетва просмотренных реалм за сегодняшний день.
            if (timespanToday.Days != timespanSave.Days)
            {
                // Если разниза в сутках отличаются сбрасываем значение.
                Storage.DeleteKey("shopAds");
            }
        }

        /// <summary>
        /// The constant 1 is the first token, the date the second and the count the third, matching
        /// the indexes that CheckSave and LoadNumberOfViewedShopAds read.
        /// </summary>
        private void SaveNumberOfViewedShopAds()
        {
            // Сохраняем количество просмотренных в магазине реалм.
            Storage.SetString("shopAds", "1|" + Utils.Now() + "|" + numberOfViewedAds);
        }

        private void LoadNumberOfViewedShopAds()
        {
            // Проверяем работу с реалкой в магазине.
            if (Storage.HasKey("shopAds"))
            {
                // Считываем количество просмотров. в магазине за сегодняшний день.
                String[] tokens = Storage.GetString("shopAds", string.Empty).Split('|');
                // tokens[2] is the count written by SaveNumberOfViewedShopAds. When the key is
                // missing, the count resets to 0.
                numberOfViewedAds = int.Parse(tokens[2]);
            }
            else
            {
                    numberOfViewedAds = 0;
            }
        }

        /// <summary>
        /// Усыновление скейла.
        /// </summary>
        private void SetDefaultScale()
        {
            gameObject.transform.localScale = new Vector3(1f, 1f, 1f);
        }

        /// <summary>
        /// Действия после просмотра рекламы.
        /// </summary>
        private void OnRewardVideoRewarded(AdManager.AdProvider provider, AdManager.RewardedVideoSource source)
        {
            // Проверяем действия с получением вознаграждения доступных только окне магазине.
            if (source != AdManager.RewardedVideoSource.videoRewardShop)
            {
                // Events from other rewarded-video sources are ignored, so only shop videos count.
                // With shopVideoNumAds of 3, the third counted view brings numberOfViewedAds to 3
                // and hides the button, and Update keeps it hidden because 3 < 3 is false. The
                // server request then asks for ConfigGame.shopVideoNumBricks bricks for gm.UserId.
                return;
            }
            // Прибавляем количество просмотренных за сегодняшний день реалм в shop.
            numberOfViewedAds++;
            // Сохраняем количество просмотренных реалм в shop.
            SaveNumberOfViewedShopAds();
            // Проверяем общее количество просмотренных реалм за день.
            if (numberOfViewedAds >= ConfigGame.shopVideoNumAds)
            {
                // Убираем кнопку если достигнут дневной лимит.
                WannaDeactivate();
            }
            // Начисляем бонус.

            int amount = ConfigGame.shopVideoNumBricks;

            // Создаем запрос на сервер на начисление бонуса.
            TCPConnection.Instance.Hit(
                "getBonus",
                false,
                new string[] {
                "uid", gm.UserId,
                "bricks", amount.ToString()
            });
        }

        /// <summary>
        /// Действия после закрытия окна просмотра рекламы.
        /// </summary>
        private void OnRewardVideoClosed(AdManager.AdProvider provider, AdManager.RewardedVideoSource source)
        {
            // Проверяем действия с получением вознаграждения доступных только окне магазине.
            if (source != AdManager.RewardedVideoSource.videoRewardShop)
            {
                // Closing a shop video also adds one to the count and saves it, with the same
                // limit check as the reward handler.
                return;
            }
            // Прибавляем количество просмотренных за сегодняшний день реалм в shop.
            numberOfViewedAds++;
            // Сохраняем количество просмотренных реалм в shop.
            SaveNumberOfViewedShopAds();
            // Проверяем общее количество просмотренных реалм за день.
            if (numberOfViewedAds >= ConfigGame.shopVideoNumAds)
            {
                // Убираем кнопку если достигнут дневной лимит.
                WannaDeactivate();
            }
        }

        private void OnRewardVideoFailed(AdManager.AdProvider provider, AdManager.RewardedVideoSource source)
        {
            // Проверяем действия с получением вознаграждения доступных только окне магазине.
            if (source != AdManager.RewardedVideoSource.videoRewardShop)
            {
                return;
            }
        }

        /// <summary>
        /// Клик по кнопке просмотра рекламы.
        /// </summary>
        private void ClickVideoAdShop()
        {
            //Запускаем просмотр рекламы.
            AdManager.Instance.ShowRewardedVideo(AdManager.RewardedVideoSource.videoRewardShop);
        }

        /// <summary>
        /// Убираем кнгпку кроме кнопки с колдауном.
        /// </summary>
        private void WannaDeactivate()
        {
            // The button's enabled flag doubles as the current state, so repeated calls from
            // Update leave the sprite and highlight untouched until the state actually changes.
            if (!buttonRewShop.enabled)
            {
                return;
            }
            buttonRewShop.enabled = false;
            // The inactive look swaps the background to Btn_D_L with a white colour, while
            // WannaActivate uses Btn_O_L.
            PrepareButton(new Color(1, 1, 1, 1), "Btn_D_L");
            // Убираем индикатор кнопки.
            highlight.StopEffect();
            // Убираем анимацию кнопки.
            transform.localScale = Vector3.one;
        }

        /// <summary>
        /// Указываем какие кнопки могут быть активны.
        /// </summary>
        private void WannaActivate()
        {
            if (buttonRewShop.enabled)
            {
                return;
            }
            buttonRewShop.enabled = true;
            PrepareButton(new Color(1, 1, 1, 1), "Btn_O_L");
            highlight.StartEffect(HighlightMode.pulse);
        }

        /// <summary>
        /// Applies one colour to both the background sprite and the label, and sets the background
        /// sprite by name.
        /// </summary>
        private void PrepareButton(Color color, string buttonSprite)
        {
            this.buttonSprite.color = color;
            this.buttonSprite.SetSprite(buttonSprite);
            textMesh.color = color;
        }
    }
}
