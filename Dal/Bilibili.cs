namespace Dal
{
	using Common;
	using Mode;
	using System.Collections;
	using System.Collections.Generic;

	public static class Bilibili
	{
		/// <summary>
		/// Asks the play-URL API for one part's addresses: each durl's url, then its backup_url.
		/// Never null; Durls is empty when the request or its reply fails.
		/// </summary>
		public static BiliDownInfo GetDownInfo(PInfo pinfo, bool is1080P)
		{
			try
			{
				// Quality 80 is 1080P, 64 is 720P.
				string url = string.Format("{0}api.bilibili.com/x/player/playurl?avid={1}&cid={2}&qn={3}&otype=json", PublicConfig.HttpProt, pinfo.Av, pinfo.Cid, is1080P ? 80 : 64);
				Dictionary<string, object> json = JsonToDictionary.JSONToObject<Dictionary<string, object>>(NewC.GET_HTTP(url, PublicConfig.BilibiliCookie, false));
				Dictionary<string, object> data = (Dictionary<string, object>)json["data"];
				BiliDownInfo info = new BiliDownInfo();
				foreach (Dictionary<string, object> durl in (IEnumerable)data["durl"])
				{
					BiliDurl item = new BiliDurl();
					item.Urls.Add(durl["url"].ToString());
					if (durl.ContainsKey("backup_url") && durl["backup_url"] is IEnumerable backup)
					{
						foreach (object backupUrl in backup)
						{
							item.Urls.Add(backupUrl.ToString());
						}
					}
					info.Durls.Add(item);
				}
				return info;
			}
			catch
			{
				return new BiliDownInfo();
			}
		}
	}
}
