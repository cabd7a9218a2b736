using System;
using System.Text;
using UnityEngine;
using SolvoTix;

using Beebyte.Obfuscator;

namespace TELRELOR
{
	/// <summary>
	/// Ciphered information for slot machines
	/// </summary>
    [CAssetPath("SlotInfo")]
    [SkipRename]
	public class SlotInfo : CScriptableSingleton<SlotInfo>
	{
        /// <summary>
        /// Encoded strings loaded from the "SlotInfo" asset and read only through SlotInfoF.Decode.
        /// </summary>
        [Space(10)]
        /// <summary>
        /// Random 1
        /// </summary>
        public string sr1;
        /// <summary>
        /// Random 2
        /// </summary>
        public string sr2;
        /// <summary>
        /// Random 3
        /// </summary>
        public string sr3;
        /// <summary>
        /// Random 4
        /// </summary>
        public string sr4;
        /// <summary>
        /// Random 5
        /// </summary>
        public string sr5;
        /// <summary>
        /// Random 6
        /// </summary>
        public string sr6;
        /// <summary>
        /// Random 7
        /// </summary>
        public string sr7;

		#region Public methods
		/// <summary>
		/// Returns the ASCII bytes of the decoded text. Any non-ASCII character becomes '?'.
		/// </summary>
		public byte[] GetValue(string ss) {
            return Encoding.ASCII.GetBytes(SlotInfoF.Decode(ss));
		}

		/// <summary>
		/// Returns the decoded text unchanged.
		/// </summary>
		public string GetString(string ss) {
            return SlotInfoF.Decode(ss) ;
		}
		#endregion
	}
}
