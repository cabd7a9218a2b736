using System;
using UnityEngine;

namespace TELRELOR
{
	/// <summary>
	/// Pages through items, itemsInPage on a page; stepping past either end wraps round. The
	/// callback gets the new page index.
	/// </summary>
	public class BookmarkPager : MonoBehaviour
	{
		private int pagesCount = 1;
		private int actualPage;
		private Action<int> OnPage;
		private bool internalGoTo = true;
		private bool active = true;

		public void InitPager(int itemsCount, int itemsInPage, Action<int> OnPageChanged = null)
		{
			pagesCount = Mathf.Max(1, (itemsCount + itemsInPage - 1) / itemsInPage);
			OnPage = OnPageChanged;
			SetActualPage(0);
		}

		public int GetActualPage()
		{
			return actualPage;
		}

		public void SetActualPage(int page)
		{
			actualPage = page;
			if (OnPage != null)
			{
				OnPage(actualPage);
			}
		}

		public void GoToNext()
		{
			SetActualPage((actualPage + 1) % pagesCount);
		}

		public void GoToPrevious()
		{
			SetActualPage((actualPage + pagesCount - 1) % pagesCount);
		}

		/// <summary>
		/// False leaves paging to the owner's own slide calls.
		/// </summary>
		public void EnableInternalGoTo(bool en)
		{
			internalGoTo = en;
		}

		public void WannaActivate()
		{
			active = true;
		}

		public void WannaDeactivate()
		{
			active = false;
		}
	}
}
