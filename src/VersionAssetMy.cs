/*
 * Scriptable singleton loaded from the "VersionAssetMy" asset path. It exposes the application
 * version and a serialized build id, and formats them. IsThereANewVersion compares two
 * dot-separated versions by their first two numbers only.
 */
using UnityEngine;
using Beebyte.Obfuscator;
using SolvoTix;
using Libs;

namespace TELRELOR
{
	[SkipRename, CAssetPath("VersionAssetMy")]
	public class VersionAssetMy : CScriptableSingleton<VersionAssetMy>
	{
		/// <summary>
		/// This value is set in the asset, since the code has no setter for it.
		/// </summary>
		[SerializeField]
		private int lastBuildId;

///当前游戏应用版本
		public string BundleVersion
		{
			get{
				return Application.version;
				}
		}

		///当前游戏应用版本的编号
		public int LastBuildId
		{
			get { return lastBuildId; }
		}
		
		/// <summary>
		/// 获取完全的版本信息.
		/// </summary>
		/// <returns>
		/// 版本信息.
		/// </returns>
		public string GetFullVersion()
		{
			// For example, version "1.2." with build id 57 gives "1.2 (57)".
			return GetVersion() + " (" + this.LastBuildId + ")";
		}
		
		/// <summary>
		/// 获取版本信息
		/// </summary>
		/// <returns>
		/// 版本信息
		/// </returns>
		public string GetVersion()
		{
			// The version is read through Instance rather than this, then trailing dots are
			// trimmed.
			string version = Instance.BundleVersion;
			if( !string.IsNullOrEmpty( version ) )
			{
				version = version.TrimEnd(new char[]{'.'});
			}
			
			return version;
		}
		
		/// <summary>
		/// 获取应用程序版本数组
		/// </summary>
		/// <returns>
		/// 应用程序版本数组
		/// </returns>
		/// <param name='version'>
		/// 版本信息
		/// </param>
		private int[] GetVersionArray( string version )
		{
			if( string.IsNullOrEmpty( version ) )
			{
				return null;
			}
			
			// Parts that do not parse stay 0, so "1.x.3" becomes [1, 0, 3].
			string [] strarr = version.Split(new char[]{'.'});
			
			int[] intarr = new int[strarr.Length];
			for( int i = 0; i < intarr.Length; i++ )
			{
				int ver = 0;
				if( int.TryParse( strarr[i] , out ver) )
				{
					intarr[i] = ver;
				}
			}
			
			return intarr;
		}
		
		/// <summary>
		/// 是否有新版本需要更新，只计算前两位
		/// </summary>
		/// <returns>
		/// 有跟高的版本返回真，否则返回假
		/// </returns>
		/// <param name='newVer'>
		/// 新版本号信息
		/// </param>
		public bool IsThereANewVersion( string newVer )
		{
			// The method returns false if either version is empty or has fewer than two parts.
			int[] oldVersion = GetVersionArray( Instance.BundleVersion );
			if( null == oldVersion || oldVersion.Length < 2 )
			{
				return false;
			}
			
			int[] newVersion = GetVersionArray( newVer );
			if( null == newVersion || newVersion.Length < 2 )
			{
				return false;
			}
			
			if( oldVersion[0] == newVersion[0] && oldVersion[1] == newVersion[1] )
			{
				return false;
			}
			
			// Major and minor are combined as major*1000+minor: 1.5 gives 1005 and 2.0 gives 2000,
			// so 2.0 is newer. Third parts are ignored, so 1.2.9 versus 1.2.0 returns false.
			int oldVer = oldVersion[0] * 1000 + oldVersion[1];
			int newVer1 = newVersion[0] * 1000 + newVersion[1];
			
			if( newVer1 > oldVer )
			{
				return true;
			}
			
			
			return false;
		}
	}
}
