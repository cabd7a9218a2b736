/*
 * Turns the promo server's XML into a CPromoManager.Response: each app under xml/list adds an
 * AppInfo, and the text of xml/settings becomes settingsJson. Empty input, a missing xml or list
 * element, any app without a bundleid and any parse exception all yield null, so one bad entry
 * rejects the whole response.
 */
using System.Xml.Linq;
using System;
using SolvoTix;

namespace TELRELOR {
	/// <summary>
	/// C# Linq Implementation of XML Response Parser 
	/// </summary>	
	public class LinqPromoResponseParser : CPromoManager.Response.Parser {

		public CPromoManager.Response ParseResponse(string response) {
			try {
				if (string.IsNullOrEmpty (response)) { return null; }

				var parsedResponse = new CPromoManager.Response();

				var doc = XDocument.Parse(response);
				var xml = doc.Element("xml");
				if (xml == null) { return null; }
				var listNode = xml.Element("list");

				if (listNode == null) { return null; }
				var appInfos = listNode.Elements("app");

				if (appInfos == null) { return null; }
				foreach (var app in appInfos) {
					string name = XElementChildStringValue(app, "name", string.Empty);
					string bundleId = XElementChildStringValue(app, "bundleid", string.Empty);
					string url = XElementChildStringValue(app, "url", string.Empty);
					string urlMoreGames = XElementChildStringValue(app, "urlMoreGames", string.Empty);
					string image = XElementChildStringValue(app, "image", string.Empty);

					if (string.IsNullOrEmpty (bundleId)) { return null;}
					
					parsedResponse.appInfos.Add(new CPromoManager.Response.AppInfo(name, bundleId, url, urlMoreGames, image));
				}

				parsedResponse.settingsJson = XElementChildStringValue(xml, "settings", string.Empty);

				return parsedResponse;

			} catch(Exception) {
				return null;
			}
		}

		/// <summary>
		/// Returns the trimmed text of the named child, or def when the child is missing or its
		/// text is empty; whitespace-only text trims to an empty string.
		/// </summary>
		private string XElementChildStringValue(XElement xel, string childName, string def) {
			var el = xel.Element(childName);
			if (el == null) { return def; }
			if (string.IsNullOrEmpty (el.Value)) { return def; }
			return el.Value.Trim ();
		}
	}
}
