/*
 * Boots the game for one frame and checks that all 18 level packs are loaded before any menu
 * exists. After 0.7 seconds more, the kept Manager and the first menu under Canvas are expected.
 */
using Xunit;

public class BootTests {
	[Fact]
	public void BootLoadsAllPacksThenTheMenuWithTheManagerKept() {
		var play = new Play();
		string tree = play.Run("frames 1", "tree");
		Assert.Equal(18, GameManager.instance.dataLevel.Count);
		Assert.Equal(125, GameManager.instance.dataLevel["Saigon"].Count);
		Assert.Equal(150, GameManager.instance.dataLevel["Kid"].Count);
		Assert.DoesNotContain("Canvas", tree);
		tree = play.Run("seconds 0.7", "tree");
		Assert.Contains("Manager\n  GeneralObject\n", tree);
		Assert.Contains("Canvas\n  MenuFirst\n", tree);
	}
}
