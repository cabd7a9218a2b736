using SolvoTix;
using tk2d;

namespace TELRELOR
{
	/// <summary>
	/// The dialog shown while the server connection is lost; windows and input wait while it is
	/// visible. Each scene holds one, and it goes when the connection is back.
	/// </summary>
	public class LostConnectionDialog : CSingleton<LostConnectionDialog>
	{
		public static bool isVisible;

		public tk2dTextMesh messageText;

		private TCPConnection tcp;

		protected override void Init()
		{
			base.Init();

			isVisible = false;
			tcp = CSingleton<TCPConnection>.Instance;
			messageText.gameObject.SetActive(false);
		}

		private void Update()
		{
			bool lost = tcp.Lost();
			if (lost != isVisible)
			{
				isVisible = lost;
				messageText.text = CSingleton<CTranslation>.Instance.GetText("Base.ConnectionError");
				messageText.gameObject.SetActive(lost);
			}
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();

			if (IsNull)
			{
				isVisible = false;
			}
		}
	}
}
