/*
 * Lazily created singleton holding a fixed table of grades. Each grade has a point border, a
 * display name, a sprite name and a tier. The table is sorted by ascending border, and
 * GetGreadData maps a point value to the highest grade whose border it reaches.
 */
using UnityEngine;
using System.Collections.Generic;

public class GreadDataManager {
	private static GreadDataManager _instance;
	public static GreadDataManager instance
	{
		get
		{
			if(_instance == null)
			{
				_instance = new GreadDataManager();
			}
			return _instance;
		}
	}

	public List<GreadData> greadList = new List<GreadData>();

	/// <summary>
	/// Tiers group several grades; for example, borders 5 and 8 are both SILVER.
	/// </summary>
	public enum Gread {
		DEFAULT,
		SILVER,
		GOLD,
		PLATINUM,
		LEGEND,
		GOD
	}

	private GreadDataManager() {

		greadList.Add (new GreadData (0, "無段", "num_mudan", Gread.DEFAULT));
		greadList.Add (new GreadData (1, "初段", "num_syodan", Gread.DEFAULT));
		greadList.Add (new GreadData (3, "二段", "num_nidan", Gread.DEFAULT));
		greadList.Add (new GreadData (5, "三段", "num_sandan", Gread.SILVER));
		greadList.Add (new GreadData (8, "四段", "num_yondan", Gread.SILVER));
		greadList.Add (new GreadData (10, "五段", "num_godan", Gread.GOLD));
		greadList.Add (new GreadData (15, "六段", "num_rokudan", Gread.GOLD));
		greadList.Add (new GreadData (20, "七段", "num_nanadan", Gread.PLATINUM));
		greadList.Add (new GreadData (25, "八段", "num_hatidan", Gread.PLATINUM));
		greadList.Add (new GreadData (30, "九段", "num_kyuudan", Gread.LEGEND));
		greadList.Add (new GreadData (40, "師範", "num_sihan", Gread.LEGEND));
		greadList.Add (new GreadData (50, "名人", "num_meijin", Gread.GOD));
		greadList.Add (new GreadData (100, "仙人", "num_sennin", Gread.GOD));
		// Ascending order by border is what GetGreadData depends on; the subtracting comparer is
		// exact for these small borders.
		greadList.Sort (delegate(GreadData a, GreadData b) {
			return a.border - b.border;
		});
	}

	/// <summary>
	/// Walks up the sorted list and stops at the first border above point. For example, point 12
	/// passes borders 0 through 10 and stops at 15, returning the border-10 grade. Any point of 100
	/// or more returns the last grade, and a negative point returns null because the first border
	/// is 0.
	/// </summary>
	public GreadData GetGreadData(int point) {
		GreadData greadData = null;
		foreach (GreadData gd in greadList) {
			if (point < gd.border) {
				return greadData;
			} else {
				greadData = gd;
			}
		}
		return greadData;
	}

	public class GreadData {
		public int border { get; private set; }
		public string name { get; private set; }
		public string spName { get; private set; }
		public Gread gread { get; private set; }

		public GreadData(int border, string name, string spName, Gread gread) {
			this.border = border;
			this.name = name;
			this.spName = spName;
			this.gread = gread;
		}
	}
}
