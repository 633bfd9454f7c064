/*
 * Checks the game end to end: tests launch it through Program, play input lines, then read
 * grid.Grid, manager's static bricks and slot positions, its texts, the last sound and the prefs
 * file. Helpers turn a piece's cells into whole-cell offsets and board cells, and write cells
 * straight into grid.Grid to set up a board before one drop or before a direct call of oneStep or
 * isOver.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The game keeps static state (grid.Grid, manager.bricks, the stand-in's scene): one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test starts the game as the program does, on fresh PlayerPrefs, and plays it with the
// program's own input lines. Board cell (x, y) shows at pixel (40x + 20, 40y + 260); the tray slots at
// (100, 140) and (260, 140); a piece dropped with the finger on cell (2, 3) has its root at (3, 4).
public class GameTests {
	/// <summary>
	/// xUnit builds a new instance for each test, so each test gets its own empty prefs file.
	/// </summary>
	readonly string prefs = Path.GetTempFileName();
	/// <summary>
	/// Pixel (100, 380) is cell (2, 3): (100 − 20) / 40 = 2 and (380 − 260) / 40 = 3.
	/// </summary>
	const string drop = "drag 100 140 100 380";

	/// <summary>
	/// Screen, the quit flag and the last sound are static and outlast a test, so they are put back
	/// here. Reloading the file keeps whatever an earlier launch in the same test saved. A null
	/// result means the start scene shows, since that scene has no scriptHolder.
	/// </summary>
	manager Launch(){
		Screen.SetResolution(1920, 1080, true);
		Engine.quit = false;
		AudioSource.played = null;
		PlayerPrefs.Load(prefs);
		Program.Launch();
		return GameObject.Find("scriptHolder")?.GetComponent<manager>();
	}

	// Past the tutorial.
	manager Game(){
		PlayerPrefs.Load(prefs);
		PlayerPrefs.SetInt("start", 1);
		return Launch();
	}

	static Transform[] Cells(GameObject piece) => piece.GetComponentsInChildren<SpriteRenderer>().Select(s => s.transform).ToArray();

	/// <summary>
	/// Rounding absorbs float error from 0.53 and from turning: a cell 0.53 right of the root and
	/// 0.53 below it gives (1, −1).
	/// </summary>
	static (int x, int y)[] Offsets(GameObject piece) => Cells(piece).Select(c => ((int)Math.Round((c.position.x - piece.transform.position.x) / 0.53f), (int)Math.Round((c.position.y - piece.transform.position.y) / 0.53f))).ToArray();

	static (int x, int y)[] At(int x, int y, (int x, int y)[] offsets) => offsets.Select(o => (x + o.x, y + o.y)).ToArray();

	/// <summary>
	/// Object's == makes destroyed cells count as free.
	/// </summary>
	static int Taken() => grid.Grid.Cast<Transform>().Count(t => t != null);

	static Transform Put(int x, int y, Sprite sprite){
		GameObject cell = new GameObject("cell");
		cell.AddComponent<SpriteRenderer>().sprite = sprite;
		return grid.Grid[x, y] = cell.transform;
	}

	// Takes every cell but the free ones, with walls of two sprites in turn, so that nothing clears.
	static void Block((int x, int y)[] free){
		// Alternating two distinct sprites by (x + y) % 2 makes neighbours differ in every row and
		// column, so no line or square is of one colour. The Puts at (0, 0) are overwritten by the
		// loop.
		Transform[] walls = { Put(0, 0, new Sprite()), Put(0, 0, new Sprite()) };
		for(int x = 0; x < 9; x++){
			for(int y = 0; y < 9; y++){
				grid.Grid[x, y] = free.Contains((x, y)) ? null : walls[(x + y) % 2];
			}
		}
	}

	static GameObject Deal(int slot, GameObject prefab){
		// Instantiate wakes the copy; its Start waits for the next frame.
		UnityEngine.Object.Destroy(manager.bricks[slot]);
		return manager.bricks[slot] = UnityEngine.Object.Instantiate(prefab, manager.position[slot], Quaternion.identity);
	}

	[Fact]
	public void TheWindowIsFixedAt400By640(){
		Game();
		// Launch set 1920×1080 full screen, so this shows that the scenes changed it.
		Assert.Equal((400, 640, false), (Screen.width, Screen.height, Screen.fullScreen));
	}

	[Fact]
	public void TheTutorialShowsOnTheFirstLaunchOnly(){
		Assert.Null(Launch());
		SpriteRenderer cover = GameObject.Find("cover").GetComponent<SpriteRenderer>();
		Assert.Equal("cover", cover.sprite.name);
		// Pixel (180, 420) is world (2.385 − 20 × 0.01325, 0.795 + 100 × 0.01325) = (2.12, 2.12),
		// with 0.01325 = 2 × 4.24 / 640, which is the cover's position.
		Program.Do("tap 180 420");
		Assert.Equal("tutorial", cover.sprite.name);
		Program.Do("tap 180 420");
		Assert.NotNull(GameObject.Find("scriptHolder"));
		// Getting a manager here means finishing the tutorial was saved.
		Assert.NotNull(Launch());
	}

	[Fact]
	public void TwoPiecesOfOneColourEachAreDealtAndAPlacedOneIsReplaced(){
		Game();
		for(int i = 0; i < 2; i++){
			Assert.True(manager.bricks[i].transform.position == manager.position[i]);
			Assert.Single(manager.bricks[i].GetComponentsInChildren<SpriteRenderer>().Select(s => s.sprite).Distinct());
		}
		GameObject placed = manager.bricks[0];
		Program.Do(drop);
		Assert.True(manager.bricks[0] != null && manager.bricks[0] != placed);
	}

	[Fact]
	public void ADroppedPieceSnapsIntoFreeCellsScoringOneACell(){
		manager m = Game();
		Transform[] cells = Cells(manager.bricks[0]);
		(int x, int y)[] target = At(3, 4, Offsets(manager.bricks[0]));
		Program.Do(drop);
		for(int i = 0; i < cells.Length; i++){
			// On an empty board one piece fills no row, so nothing clears and the score equals the
			// cell count, for example 4 for the o piece.
			Assert.Same(cells[i], grid.Grid[target[i].x, target[i].y]);
			Assert.True(cells[i].position == new Vector3(target[i].x * 0.53f, target[i].y * 0.53f, -0.5f));
		}
		Assert.Equal(cells.Length, Taken());
		Assert.Equal(cells.Length.ToString(), m.currentScore.text);
		Assert.Equal("drop", AudioSource.played.name);
	}

	[Fact]
	public void ARejectedPieceGoesBackAndAPlacedOneStaysStill(){
		manager m = Game();
		Program.Do(drop);
		Vector3 placed = grid.Grid[3, 4].position;
		int taken = Taken();
		string score = m.currentScore.text;
		GameObject piece = manager.bricks[1];
		// Each drag starts at slot 1. Dropped at (100, 380), the root would land on the taken (3,
		// 4); at (100, 620), which is cell (2, 9), the piece would sit above the board; at (−100,
		// 380), it would sit left of it.
		foreach(string line in new[]{ "drag 260 140 100 380", "drag 260 140 100 620", "drag 260 140 -100 380" }){
			AudioSource.played = null;
			Program.Do(line);
			Assert.Equal("error", AudioSource.played.name);
			Assert.True(piece.transform.position == manager.position[1]);
			Assert.Equal((taken, score), (Taken(), m.currentScore.text));
		}
		// Pixel (140, 420) is the placed cell at (3, 4); dragging it must leave it where it is.
		Program.Do("drag 140 420 300 580");
		Assert.True(grid.Grid[3, 4].position == placed);
		Assert.Equal(taken, Taken());
	}

	[Fact]
	public void ATapTurnsAPieceClockwiseAndItLandsTurned(){
		Game();
		GameObject piece = manager.bricks[1];
		(int x, int y)[] offsets = Offsets(piece);
		Program.Do("tap 260 140");
		Assert.True(piece.transform.position == manager.position[1]);
		// A clockwise turn maps (x, y) to (y, −x), so (1, 0) becomes (0, −1).
		Assert.Equal(offsets.Select(o => (o.y, -o.x)), Offsets(piece));
		Program.Do("drag 260 140 100 380");
		Assert.All(At(3, 4, Offsets(piece)), c => Assert.Contains(grid.Grid[c.x, c.y], Cells(piece)));
	}

	[Fact]
	public void AFullRowOfOneColourClears(){
		manager m = Game();
		GameObject piece = manager.bricks[0];
		Sprite colour = Cells(piece)[0].GetComponent<SpriteRenderer>().sprite;
		(int x, int y)[] target = At(3, 4, Offsets(piece));
		for(int x = 0; x < 9; x++){
			if(!target.Contains((x, 4))){
				Put(x, 4, colour);
			}
		}
		Transform row = grid.Grid[0, 4];
		Program.Do(drop);
		Assert.All(Enumerable.Range(0, 9), x => Assert.True(grid.Grid[x, 4] == null));
		// row is a Put cell: it must have been destroyed, not only taken off the grid.
		Assert.True(row == null);
		Assert.Equal((target.Length + 9).ToString(), m.currentScore.text);
		Assert.Equal("clear", AudioSource.played.name);
	}

	[Fact]
	public void OnlyFullSingleColourRowsColumnsAndSquaresClear(){
		manager m = Game();
		int score = 0;
		// The three lines are row 2, column 2, then the square x 4 to 6, y 5 to 7; each clears
		// before the next starts.
		foreach((int x, int y)[] line in new[]{
			Enumerable.Range(0, 9).Select(i => (i, 2)).ToArray(),
			Enumerable.Range(0, 9).Select(i => (2, i)).ToArray(),
			Enumerable.Range(0, 9).Select(i => (4 + i % 3, 5 + i / 3)).ToArray() }){
			foreach((int x, int y) in line){
				Put(x, y, m.color[0]);
			}
			(int x, int y) last = line[8];
			// The last cell, (6, 7) for the square, first gets another colour, leaving nine taken,
			// then is emptied, leaving eight; neither case clears.
			foreach(Sprite other in new[]{ m.color[1], null }){
				grid.Grid[last.x, last.y] = other == null ? null : Put(last.x, last.y, other);
				m.oneStep();
				Assert.Equal((line.Length - (other == null ? 1 : 0), score.ToString()), (Taken(), m.currentScore.text));
			}
			Put(last.x, last.y, m.color[0]);
			m.oneStep();
			score += 9;
			Assert.Equal((0, score.ToString()), (Taken(), m.currentScore.text));
		}
	}

	[Fact]
	public void TheBombClearsTheSquareAroundItOnTheBoardOnly(){
		manager m = Game();
		Put(2, 3, m.color[0]);
		Put(4, 5, m.color[1]);
		Put(5, 5, m.color[1]);
		Deal(0, m.type[8]);
		// The bomb's root lands on (3, 4). Its square, x 2 to 4 and y 3 to 5, holds (2, 3) and (4,
		// 5) but not (5, 5).
		Program.Do(drop);
		Assert.Equal((1, "6"), (Taken(), m.currentScore.text));
		Assert.NotNull(grid.Grid[5, 5]);
		Put(0, 1, m.color[0]);
		GameObject bomb = Deal(0, m.type[8]);
		// This bomb lands by row 0, so its square reaches past the board's edge; of the taken
		// cells, only (0, 1) lies in it.
		Program.Do("drag 100 140 0 220");
		Assert.Equal((1, "10"), (Taken(), m.currentScore.text));
		Assert.True(bomb == null);
	}

	[Fact]
	public void TheGameIsOverWhenNeitherPieceFits(){
		manager m = Game();
		// Only the cells that piece 0 will fill are left free, so the drop fills the board.
		Block(At(3, 4, Offsets(manager.bricks[0])));
		Assert.True(m.gameOver.transform.localScale == Vector3.zero);
		Program.Do(drop);
		Assert.True(m.gameOver.transform.localScale == new Vector3(1, 1, 1));
		Assert.Equal("game over", AudioSource.played.name);
	}

	[Fact]
	public void IsOverOnlyWhenNoTurnOfAPieceFitsTheFreeCells(){
		manager m = Game();
		foreach(GameObject prefab in m.type){
			// Both slots hold one copy, so isOver sees a single shape.
			GameObject piece = manager.bricks[0] = manager.bricks[1] = UnityEngine.Object.Instantiate(prefab, Vector3.zero, Quaternion.identity);
			for(int turn = 0; turn < 4; turn++){
				(int x, int y)[] free = At(4, 4, Offsets(piece));
				Block(free);
				Assert.False(m.isOver(), prefab.tag + " turned " + turn);
				foreach((int x, int y) taken in free){
					// Taking back any one freed cell leaves no fit, so isOver must match the shape
					// rather than count free cells.
					Block(free.Where(c => c != taken).ToArray());
					Assert.True(m.isOver(), prefab.tag + " turned " + turn);
				}
				// A negative angle turns clockwise, as a tap does.
				piece.transform.Rotate(new Vector3(0, 0, -90));
			}
		}
	}

	[Fact]
	public void TheBestScoreLastsToTheNextLaunch(){
		manager m = Game();
		Program.Do(drop);
		string best = m.currentScore.text;
		Assert.Equal(best, m.bestScore.text);
		m = Launch();
		// The best score is read back from the prefs file.
		Assert.Equal(("0", best), (m.currentScore.text, m.bestScore.text));
		Program.Do(drop);
		Assert.Equal(Math.Max(int.Parse(best), int.Parse(m.currentScore.text)).ToString(), m.bestScore.text);
	}

	[Fact]
	public void MuteSilencesTheGameUntilUnmutedAcrossLaunches(){
		manager m = Game();
		Program.Do("click mute");
		Assert.Equal((0f, "noMusic"), (AudioListener.volume, m.musicControl.sprite.name));
		m = Launch();
		Assert.Equal((0f, "noMusic"), (AudioListener.volume, m.musicControl.sprite.name));
		Program.Do("click mute");
		Assert.Equal((1f, "music"), (AudioListener.volume, m.musicControl.sprite.name));
	}

	[Fact]
	public void TheOtherHandHoldsADraggedPieceToTheLeftAcrossLaunches(){
		manager m = Game();
		Program.Do("click changeHand");
		m = Launch();
		Assert.Equal("rightHand", m.handDirection.sprite.name);
		Transform[] cells = Cells(manager.bricks[0]);
		Program.Do(drop);
		// A cell of the piece is expected on (1, 4), two cells left of where the root lands with
		// the default hand.
		Assert.Contains(grid.Grid[1, 4], cells);
		Program.Do("click changeHand");
		Assert.Equal("leftHand", m.handDirection.sprite.name);
	}

	[Fact]
	public void TheMenuSlidesOutAndBack(){
		manager m = Game();
		Vector3 rest = m.menu.transform.position;
		Program.Do("click openMenu");
		Assert.True(m.menu.transform.position == m.targetMenu.transform.position);
		Program.Do("click openMenu");
		Assert.True(m.menu.transform.position == rest);
	}

	[Fact]
	public void RestartEmptiesTheBoardAndDealsTwoNewPieces(){
		Game();
		Program.Do(drop);
		GameObject[] dealt = manager.bricks.ToArray();
		Program.Do("click reStart");
		Assert.Equal(0, Taken());
		Assert.All(manager.bricks, b => Assert.True(b != null && !dealt.Contains(b)));
		Assert.Equal("0", GameObject.Find("currentScore").GetComponent<Text>().text);
	}

	[Fact]
	public void CloseQuits(){
		Game();
		Program.Do("click close");
		Assert.True(Engine.quit);
	}
}
