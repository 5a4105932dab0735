/*
 * Maps a Bilibili video-view JSON response with Newtonsoft.Json, keeping the creation time as raw
 * text until CreatedAt parses it.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Newtonsoft.Json;

namespace Mode.Bilibili
{
	public class BiliVideoView
	{
		public class BiliVideoView_ListItem
		{
			[JsonProperty("page")]
			public double Page { get; set; }

			[JsonProperty("part")]
			public string Part { get; set; }

			[JsonProperty("cid")]
			public uint CID { get; set; }
		}

		[JsonProperty("typename")]
		public string TypeName { get; set; }

		[JsonProperty("title")]
		public string Title { get; set; }

		[JsonProperty("description")]
		public string Description { get; set; }

		[JsonProperty("pic")]
		public Uri Pic { get; set; }

		[JsonProperty("author")]
		public string Author { get; set; }

		[JsonProperty("face")]
		public string Face { get; set; }

		[JsonProperty("created_at")]
		private readonly string createdAt;

		/// <summary>
		/// Parses on every read, so text not exactly yyyy-MM-dd HH:mm:ss (such as 2020-1-5) throws
		/// here, not during deserialization.
		/// </summary>
		[JsonIgnore]
		public DateTime CreatedAt => DateTime.ParseExact(createdAt, "yyyy-MM-dd HH:mm:ss", CultureInfo.InstalledUICulture);

		/// <summary>
		/// JSON object keys become unsigned integers; each value describes one part.
		/// </summary>
		[JsonProperty("list")]
		public Dictionary<uint, BiliVideoView_ListItem> List { get; set; }
	}
}
