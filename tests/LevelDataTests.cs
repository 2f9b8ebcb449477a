/*
 * Checks how level data is loaded: CSV level rows become per-pack levels with bridge cells, and
 * each path's two ends become circle pairs, and decimal cells parse the same under a comma-decimal
 * locale.
 */
using System.Globalization;
using System.Linq;
using UnityEngine;
using Xunit;

public class LevelDataTests {
	[Fact]
	public void LevelRowsGiveBridgeCellsAndPathEndsAsCirclePairs() {
		// One frame runs the start program, so GameManager.instance exists before its map arrays
		// are replaced.
		new Play().Run("frames 1");
		GameManager gm = GameManager.instance;
		var plain = new TextAsset("Level,Matrix,Lines\n1,3,0-1-2;5-4-3;6-7-8\n");
		var oneBridge = new TextAsset("Level,Matrix,Lines,Bridge\n1,3,3-4-5;1-4-7\n2,3,3-4-5,4\n");
		var twoBridges = new TextAsset("Level,Matrix,Lines,Bridge\n7,5,0-1-2,6-18\n");
		// By the assertions, map slot 0 feeds Saigon, slot 1 Da Nang and slot 2 Hanoi; the
		// multiplayer maps feed packs such as PackMulti9.
		gm.maps = Enumerable.Repeat(plain, 14).ToArray();
		gm.maps[1] = oneBridge;
		gm.maps[2] = twoBridges;
		gm.multiMaps = Enumerable.Repeat(plain, 4).ToArray();
		gm.loadAllData();
		MapLevel saigon = gm.dataLevel["Saigon"][1];
		Assert.Empty(saigon.bridges);
		Assert.Equal(3, saigon.matrix);
		// Circles take each line's first and last cell: 0-1-2 gives 0,2, then 5-4-3 gives 5,3,
		// then 6-7-8 gives 6,8.
		Assert.Equal(new[] { "0", "2", "5", "3", "6", "8" }, saigon.circles);
		Assert.Equal("5-4-3", saigon.lines[1]);
		Assert.Empty(gm.dataLevel["Da Nang"][1].bridges);
		Assert.Equal(new[] { "4" }, gm.dataLevel["Da Nang"][2].bridges);
		Assert.Equal(new[] { "6", "18" }, gm.dataLevel["Hanoi"][7].bridges);
		Assert.Single(gm.dataLevel["PackMulti9"]);
	}

	[Fact]
	public void DecimalsReadAlikeWhereTheLocaleWritesADecimalComma() {
		var comma = (CultureInfo)CultureInfo.InvariantCulture.Clone();
		comma.NumberFormat.NumberDecimalSeparator = ",";
		comma.NumberFormat.NumberGroupSeparator = ".";
		// With a comma decimal separator, a culture-sensitive parse would misread "1.5"; the
		// finally block restores the invariant culture for later tests.
		CultureInfo.CurrentCulture = comma;
		try {
			Assert.Equal(1.5f, CSVReader.Read(new TextAsset("Level,Speed\n1,1.5\n"))[0]["Speed"]);
		} finally {
			CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
		}
	}
}
