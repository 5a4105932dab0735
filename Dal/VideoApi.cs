/*
 * Wraps calls to a remote API. GetMp3Url requests a signed URL for a Cid and wraps the JSON reply,
 * and analysisClick reports a Cid and type on a separate thread. Format strings and reply keys
 * come from Lookup.StringLookup.
 */
namespace Dal
{
	using Common;
	using Mode;
	using System;
	using System.Collections.Generic;
	using System.Threading;
	
	public static class VideoApi
	{
		/// <summary>
		/// The sign is an MD5 over PublicConfig.AppID, the Cid, the current timestamp and
		/// PublicConfig.SK, and the request carries that same timestamp. Any failure, including a
		/// missing key in the reply, yields Code 0 with empty Msg and Data.
		/// </summary>
		public static ReturnData GetMp3Url(int Cid)
		{
			try
			{
				long timestamp = NewC.ConvertDateTimeInt(DateTime.Now);
				string sign = NewC.Get_MD5(string.Format(Lookup.StringLookup.ol99ukmDA(8590), new object[]
				{
					PublicConfig.AppID,
					Cid,
					timestamp,
					PublicConfig.SK
				}), false);
				string url = string.Format(Lookup.StringLookup.ol99ukmDA(8618), new object[]
				{
					PublicConfig.HttpProt,
					PublicConfig.AppID,
					Cid,
					timestamp,
					sign
				});
				string json = NewC.GET_HTTP(url, "", false);
				Dictionary<string, object> dictionary = JsonToDictionary.JSONToObject<Dictionary<string, object>>(json);
				return new ReturnData
				{
					Code = Convert.ToInt32(dictionary[Lookup.StringLookup.ol99ukmDA(1554)]),
					Msg = dictionary[Lookup.StringLookup.ol99ukmDA(8770)].ToString(),
					Data = dictionary[Lookup.StringLookup.ol99ukmDA(8780)].ToString()
				};
			}
			catch
			{
				return new ReturnData
				{
					Code = 0,
					Msg = "",
					Data = ""
				};
			}
		}
		
		public static void analysisClick(int CID, int Type = 0)
		{
			// The thread is a foreground thread, so a pending report keeps the process alive until
			// it finishes.
			new Thread(new ParameterizedThreadStart(VideoApi._analysisClick)).Start(new object[]
			{
				CID,
				Type
			});
		}
		
		private static void _analysisClick(object o)
		{
			int cid = (int)(o as object[])[0];
			int type = (int)(o as object[])[1];
			string key = string.Format(Lookup.StringLookup.ol99ukmDA(8790), cid, type);
			// A Cid and type pair already in analysisClickList is not posted again.
			if (PublicConfig.analysisClickList.Contains(key))
			{
				return;
			}
			PublicConfig.analysisClickList.Add(key);
			NewC.POST_HTTP(string.Format(Lookup.StringLookup.ol99ukmDA(8808), PublicConfig.HttpProt), string.Format(Lookup.StringLookup.ol99ukmDA(8896), cid, type), "", false);
		}
	}
}
