/*
 * Builds a chest-picking bonus window. Awake lays out nine chest instances in rows of 4, 3 and 2,
 * and registers each in the inherited chooseItems list with this window as its selector. It then
 * fills the win lists and anchors the window to the main camera. Start checks the references and
 * picks the cover sprite from a daily-bonus flag. The inherited selection logic drives the
 * reveals. On confirm, HideWindow blocks further clicks and closes the window, then
 * OnHideWindowDone pays the win, runs the stored action once and destroys the object.
 */
using TMPro;
using System;
using UnityEngine;
using SolvoTix;
using System.Collections.Generic;
using Libs;
using ModUI;
using TELRELOR;
using tk2dRuntime.TileMap;
using TELRELOR.BonusGame;
using Random = System.Random;

namespace TELRELOR
{
    /// <summary>
    /// Класс бонусной игры с сундуками.
    /// </summary>
	public class BonusGameChest : WindowGameSelect
	{
        /// <summary>
        /// Группа сундуков.
        /// </summary>
		[Space(10)]
		public GameObject chestGroup;

        /// <summary>
        /// Сундуки.
        /// </summary>
		public Chest chestPrefab;

        /// <summary>
        /// Информационная группа.
        /// </summary>
		public GameObject infoGroup;

        /// <summary>
        /// Текстовый меш информации.
        /// </summary>
		public tk2dTextMesh infoTextMesh;

        /// <summary>
        /// Спрайт бонусной игры.
        /// </summary>
		[Space(10)]
		public tk2dSprite coverBonusGame;

        /// <summary>
        /// Якоря расчитывания камер.
        /// </summary>
		private tk2dCameraAnchor anchor;

        /// <summary>
        /// Сбрасывание менеджера и вызов выигрыша после закрытия окна.
        /// </summary>
		private Action OnWindowActionEnd;

        /// <summary>
        /// Количество сундуков.
        /// </summary>
		private int numItems = 9;

        /// <summary>
        /// Продолжительность анимации.
        /// </summary>
		private float animTime = 0.6f;

        /// <summary>
        /// Инициализация переменных.
        /// </summary>
		public override void Start ()
		{
            base.Start();
			// Проверяем ссылки.
			Assert.IsAssigned (chestGroup);
			Assert.IsAssigned (chestPrefab);
			Assert.IsAssigned (infoGroup);
			Assert.IsAssigned (infoTextMesh);
			Assert.IsAssigned (coverBonusGame);
            // The cover sprite depends on the GameManagerStatics.dailyBonusLoadBonusGame flag,
            // which is read each time the window starts.
            if (GameManagerStatics.dailyBonusLoadBonusGame)
            {
                coverBonusGame.SetSprite("Dolar_Icon");
            }
            else
            {
                coverBonusGame.SetSprite("Coin_Icon");
            }
            
		}

		/// <summary>
		/// Генерация игровых сущностей.
		/// </summary>
		public override void Awake ()
		{
            // In Unity, Awake runs before Start, so the chest layout, info text and win values
            // below are built before Start's reference checks run.
            base.Awake();
			// Расположение сундуков.
			float chestOffsetX = 200f;
			float chestOffsetY = 170f;
			float chestOffsetXHalf = chestOffsetX * 0.5f;
			int indexChest = 0;
			int rangeY = -1;
			// Rows run i = 4, 3, 2, with i / 2 chests on each side of centre, and even rows skip
			// the centre slot. Traced with offsets 200 and 170: row 4 gives x = -300, -100, 100,
			// 300 at y = -170; row 3 gives x = -200, 0, 200 at y = 0; row 2 gives x = -100, 100 at
			// y = 170. That makes nine chests, matching numItems.
			for (int i = 4; i >= 2; i--) {
				int indexX = i / 2;
				for (int j = -indexX; j <= indexX; j++) {
					if (i % 2 == 0 && j == 0) {
						continue;
					}

					Chest chestChild = Instantiate (chestPrefab);
					chestChild.name = "chest_" + indexChest;
					chestChild.transform.parent = chestGroup.transform;
					chestChild.gameSelectObject = this;
					// Even rows have no centre chest, so each x is pulled half an offset toward
					// the centre by Mathf.Sign(j). Because j is never 0 on those rows, the sign is
					// always plus or minus 1.
					float localX = i % 2 != 1 ? j * chestOffsetX - Mathf.Sign (j) * chestOffsetXHalf : j * chestOffsetX;
					chestChild.transform.localPosition = new Vector3 (localX, rangeY * chestOffsetY, -1f);
					chooseItems.Add (chestChild);
					indexChest++;
					// Удаляем не потребляемую память на ссылку.
					chestChild = null;
				}
				rangeY++;
			}
			//Отображение общего количества раскрытых сундуков.
			RefreshInfoText ();
			// Создаём выигрыши.
			InitWinValues ();
			// Расчёт якоря камер.
			anchor = Exts.SetAnchorCamera (gameObject, Camera.main);
			Assert.IsAssigned (anchor);
			anchor.AnchorPoint = tk2dBaseSprite.Anchor.MiddleCenter;
		}

        /// <summary>
        /// Создание значений выиграша.
        /// </summary>
        protected override void InitWinValues()
        {
            // bgi is looked up from gm.bonusGames by gameName only when it has not been set
            // already, so an earlier assignment is kept.
            if (bgi == null)
            {
                bgi = gm.bonusGames[gameName];
            }
            // Chests that do not hold a coefficient get multipliers. With numCoeffs of 3,
            // GetMultipleList is asked for 9 - 3 = 6 values, and winCoeffs becomes 2, 3, 4.
            numCoefficients = (int)bgi.numCoeffs;
            // Записываем месноженные результаты.
            winMult = GetMultipleList(bgi, numItems - numCoefficients, 0);
            // Упорядывочиваем список.
            winMult.Sort();
            // Записываем значения коэффициентов.
            winCoeffs = new List<int>();
            for (int i = 0; i < numCoefficients; i++)
            {
                winCoeffs.Add(i + 2);
            }

            winCoeffs.Sort();
        }

        /// <summary>
        /// Обновление количества раскрытых сундуков.
        /// </summary>
        public override void RefreshInfoText()
		{
			// The text shows how many chests may still be opened, revealedItemsMax minus
			// revealedItems, through the BonusGame.Chests translation key.
			infoTextMesh.text = SolvoTix.CSingleton<SolvoTix.CTranslation>.Instance.GetText ("BonusGame.Chests", new object[] { revealedItemsMax - revealedItems });
		}

		/// <summary>
		/// Сброс сущности и менеджера после закрытия окна.
		/// </summary>
		private void OnHideWindowDone ()
		{
            // Получаем выиграши.
            CheckAddCredits (gameWin);
			// Проверяем сброс Action.
			if (OnWindowActionEnd != null) {
				OnWindowActionEnd.Invoke ();
				// Cleared after invoking, so the action runs at most once even if this method is
				// reached again.
				OnWindowActionEnd = null;
			}
			// The window destroys itself only after the credits and the action have been handled.
			Destroy (gameObject);
		}

		/// <summary>
		/// Проигрываем выиграши после раскрытия сундуков.
		/// </summary>
		public override void OnRevealOthers()
		{
			// The base reveal runs first. Then the remaining-chests counter is hidden and the OK
			// button is shown so the player can close the window.
			base.OnRevealOthers ();
			// Убираем текст подсказки с количеством открытых сундуков.
			infoGroup.SetActive (false);
			// Показываем кнопку ок.
			okButton.gameObject.SetActive(true);
		}

		/// <summary>
		/// Сбрасывание данных.
		/// </summary>
        public override void OnDestroy()
		{
            base.OnDestroy ();
			// Чистим память.
			chestPrefab = null;
			OnWindowActionEnd = null;
			anchor = null;
		}

		/// <summary>
		/// Скрыть окно.
		/// </summary>
		public override void HideWindow ()
		{
			// Отключаем клик по предметам коллекционера.
			EnableChooseItems (false);
			// Скрываем окно и получаем выигрыш после его закрытия.
			ShowWindow (false, OnHideWindowDone);
		}
    }
}
