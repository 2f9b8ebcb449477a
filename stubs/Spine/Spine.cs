// Stand-in for the Spine runtime (namespace Spine) as the game's build of it had it: AnimationState's Complete event, and SkeletonData.ReadSpine read from the layout file Resources/SpineLayout.txt.
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

namespace Spine
{
	public class AnimationState
	{
		public delegate void CompleteDelegate(AnimationState state, int trackIndex, int loopCount);
		public event CompleteDelegate Complete;

		internal void OnComplete(int loopCount) => Complete?.Invoke(this, 0, loopCount);
	}

	public class SpineInfo
	{
		public string nameAni;
		public List<MyItem> myItem = new List<MyItem>();

		public class MyItem
		{
			public string name;
			public Vector2 pos;
		}
	}

	public class SkeletonData
	{
		public List<SpineInfo> ReadSpine = new List<SpineInfo>();

		// One animation a line: "nameAni: item@x,y item@x,y ..."; blank lines and lines starting with '#' are skipped.
		internal static SkeletonData FromLayout(string text)
		{
			var data = new SkeletonData();
			foreach (string raw in (text ?? "").Split('\n'))
			{
				string line = raw.Trim();
				int colon = line.IndexOf(':');
				if (line.Length == 0 || line[0] == '#' || colon < 0) continue;
				var info = new SpineInfo { nameAni = line.Substring(0, colon).Trim() };
				foreach (string item in line.Substring(colon + 1).Split(' ', StringSplitOptions.RemoveEmptyEntries))
				{
					string[] at = item.Split('@'), xy = at[1].Split(',');
					info.myItem.Add(new SpineInfo.MyItem { name = at[0], pos = new Vector2(float.Parse(xy[0], CultureInfo.InvariantCulture), float.Parse(xy[1], CultureInfo.InvariantCulture)) });
				}
				data.ReadSpine.Add(info);
			}
			return data;
		}
	}
}
