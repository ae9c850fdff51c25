// The game's jobs, run through the scene that the start builds, with the engine's frames run for game time.
// One scene for all: the scripts keep static state, so the tests run one at a time.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using DigitalRuby.FastLineRenderer;
using Xunit;
using static ItemDefinition.ItemType;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class GameTests {

	/// <summary>
	/// The scene is built once, in the static initializer, and every test shares it. Start runs one
	/// engine step, so the scripts' first frame has run before any test reads them.
	/// </summary>
	static readonly GameScene scene = start();
	/// <summary>
	/// Each test instance takes its handles from that same static scene, so any change a test makes
	/// to them carries into later tests unless the test undoes it.
	/// </summary>
	GameBarsController bars = scene.bars;
	GameController game = scene.game;
	Image face = scene.card.GetComponent<Image>();

	static GameScene start() {
		var started = new GameScene();
		Engine.run(Engine.STEP);
		return started;
	}

	// each test begins once the animations of the one before are over
	public GameTests() {
		Engine.run(4);
	}

	[Fact]
	public void spinSlowsTheReelsDownOneAfterAnotherAndStopsThemOnTheirRows() {
		// The spin sound is paused first, so the isPlaying check below shows that startSpinning
		// starts the sound, not that it was still playing from an earlier test.
		bars.spinSound.Pause();
		bars.startSpinning();
		Engine.run(1);
		// reelStep runs one more frame and measures the first reel's fastest drop. The value is
		// kept to compare with the restarted spin below.
		var step = reelStep();
		Assert.Equal(GameState.SPINNING, GameController.currentState);
		Assert.True(bars.spinSound.isPlaying);
		// One second in, the first reel is still moving, so its items are not yet on whole
		// multiples of GameScene.ROW.
		Assert.False(onRows(0));
		// After 5.2 seconds in all, the first reel has stopped while the third still runs, which
		// is the "one after another" check.
		Engine.run(4.2f);
		Assert.True(onRows(0));
		Assert.False(onRows(2));
		// Three more seconds, 8.2 in all, end the spin: the state is SPINNING_FINISHED and reels 1
		// and 2 rest on rows too.
		Engine.run(3);
		Assert.Equal(GameState.SPINNING_FINISHED, GameController.currentState);
		Assert.True(onRows(1) && onRows(2));
		Assert.All(scene.triggers, trigger => Assert.False(trigger.triggered));

		// spun again mid-spin, the reels run as fast as from a stop
		bars.startSpinning();
		Engine.run(0.5f);
		// The second startSpinning comes half a second into a spin. One second later the per-frame
		// step must match the first one to three decimals.
		bars.startSpinning();
		Engine.run(1);
		Assert.Equal(step, reelStep(), 3);
		Engine.run(8);
		// with the third reel held, the spin ends on the second, and no loop of a spin is left running
		GameController.holdStates[2] = true;
		// holdStates is static, so the finally releases the third reel even if the spin fails;
		// otherwise later tests would start with a held reel.
		try {
			spinToEnd();
		} finally {
			GameController.holdStates[2] = false;
		}
		Engine.run(1);
		// One second after the held spin, bars.coroutines holds exactly one entry.
		Assert.Single(bars.coroutines);
	}

	[Theory]
	[InlineData(BAR1, 50, AnimationWin.WinType.GREAT)]
	[InlineData(WILD, 1000, AnimationWin.WinType.JACKPOT)]
	[InlineData(CHERRY, 25, AnimationWin.WinType.NORMAL)]
	public void aLineWinPaysBlinksAndPlaysTheAnimationOfItsType(ItemDefinition.ItemType item, int multiplier, AnimationWin.WinType winType) {
		// A spin is run to its end and the animations get four seconds, so the forced win below
		// starts from a quiet scene.
		spinToEnd();
		Engine.run(4);
		show(LEMON, SCATTER, PINEAPPLE,
		     item, item, item,
		     MELON, CHEST, PLUM);
		var sounds = new[] { scene.win.winSound, scene.win.greatWinSound, scene.win.jackpotSound };
		foreach (var sound in sounds) sound.Pause();
		// Setting SPINNING_FINISHED directly drives the win check on the faked reels, with no spin
		// needed.
		GameController.changeGameState(GameState.SPINNING_FINISHED);

		Assert.Equal(multiplier, game.CURRENT_WIN_MULTIPLIER);
		Assert.Equal(new[] { 0 }, shownLines());
		Assert.Equal(new[] { 4 }, lit(bars.leftButtonLines));
		Assert.Equal(new[] { 4 }, lit(bars.rightButtonLines));
		// visibleItems()[1, reel] is the middle row, so each of the three winning items must be
		// animating.
		Assert.All(Enumerable.Range(0, 3), reel => Assert.True(scene.visibleItems()[1, reel].GetComponent<AnimationScriptItem>().isAnimating));
		Assert.True(scene.win.gameObject.activeSelf);
		Assert.Equal(winType, scene.win.winType);
		Assert.False(scene.paytableButton.GetComponent<Button>().interactable);
		var line = bars.payLines[0].GetComponent<FastLineRenderer>().getRenderers()[0];
		var looks = new HashSet<bool>();
		// line.enabled is sampled every 0.2 s for two seconds. The set holds two values only if
		// the line blinked on and off.
		for (var i = 0; i < 10; i++) {
			Engine.run(0.2f);
			looks.Add(line.enabled);
		}
		Engine.run(2);
		Assert.Equal(2, looks.Count);
		// winSound plays for every type, greatWinSound only for GREAT, and jackpotSound only for
		// JACKPOT.
		Assert.Equal(new[] { true, winType == AnimationWin.WinType.GREAT, winType == AnimationWin.WinType.JACKPOT }, sounds.Select(sound => sound.isPlaying));
		Assert.False(scene.win.gameObject.activeSelf);
		Assert.True(scene.paytableButton.GetComponent<Button>().interactable);
		Assert.True(GameController.canPause);
	}

	// on the middle row, the only line played; the top row would pay if the second line were played
	[Theory]
	[InlineData(CHERRY, CHERRY, CHERRY, 25)]
	[InlineData(WILD, WILD, WILD, 1000)]
	[InlineData(SCATTER, SCATTER, SCATTER, 0)]
	[InlineData(BAR1, BAR3, WILD, 15)]
	[InlineData(CHERRY, PLUM, MELON, 0)]
	[InlineData(PLUM, PLUM, WILD, 10)]
	[InlineData(PLUM, PLUM, CHERRY, 0)]
	[InlineData(WILD, WILD, LEMON, 15)]
	[InlineData(CHEST, CHEST, WILD, 0)]
	[InlineData(BAR2, BAR2, BAR3, 15)]
	[InlineData(LEMON, WILD, LEMON, 15)]
	[InlineData(BAR1, PLUM, BAR1, 0)]
	[InlineData(WILD, MELON, MELON, 5)]
	[InlineData(BAR3, BAR1, BAR1, 15)]
	public void aLinePaysThreeAlikeWithAWildStandingInOrAnyThreeBars(ItemDefinition.ItemType a, ItemDefinition.ItemType b, ItemDefinition.ItemType c, int multiplier) {
		// The rows show the pay rules. Three alike pay their own amount, for example CHERRY 25. A
		// WILD completes other items, as in PLUM PLUM WILD for 10, but not chests or scatters. Any
		// three bars pay 15.
		PlayerController.Player.selectedLines(1);
		show(CHERRY, CHERRY, CHERRY,
		     a, b, c,
		     MELON, CHEST, PLUM);
		// The multiplier is zeroed before checkAllPatterns so only this check sets it. Nine lines
		// are restored before the asserts, so a failing assert still leaves the default for later
		// tests.
		game.CURRENT_WIN_MULTIPLIER = 0;
		bars.checkAllPatterns();
		PlayerController.Player.selectedLines(9);
		Assert.Equal(multiplier, game.CURRENT_WIN_MULTIPLIER);
		// payLines[0] shows only when the row paid. For example, CHERRY PLUM MELON pays 0 and
		// leaves it hidden.
		Assert.Equal(multiplier > 0, bars.payLines[0].activeSelf);
	}

	[Fact]
	public void scattersGiveFreeSpinsThatNoChestIsDrawnInAndEachSpinUsesOneUp() {
		// Two scatters leave 3 free spins; the three scatters below then leave 5.
		show(SCATTER, LEMON, PLUM, PLUM, LEMON, SCATTER, CHERRY, PLUM, LEMON);
		bars.checkForScatter();
		Assert.Equal(3, PlayerController.Data.numberOfFreeSpins);
		show(SCATTER, LEMON, PLUM, PLUM, SCATTER, MELON, CHERRY, PLUM, SCATTER);
		bars.checkForScatter();
		Assert.Equal(5, PlayerController.Data.numberOfFreeSpins);

		// chests the likeliest draw, scatters never drawn
		var definitions = bars.spinItems.Select(item => item.GetComponent<ItemDefinition>()).ToList();
		var probabilities = definitions.Select(definition => definition.probability).ToList();
		// Chests get probability 100 and scatters 0. The finally restores the saved values by
		// index, because the definitions are shared scene state.
		foreach (var definition in definitions) definition.probability = definition.type == CHEST ? 100 : definition.type == SCATTER ? 0 : 1;
		try {
			spinToEnd();
		} finally {
			for (var i = 0; i < definitions.Count; i++) definitions[i].probability = probabilities[i];
		}
		// One spin uses up one free spin, 5 to 4. No chest lands even at probability 100.
		Assert.Equal(4, PlayerController.Data.numberOfFreeSpins);
		Assert.DoesNotContain(CHEST, Enumerable.Range(0, 3).SelectMany(reel => items(reel)).Select(item => item.GetComponent<ItemDefinition>().type));
		// The free spins are cleared so later tests' spins are not free.
		game.setNumberOfFreeSpins(0);
	}

	[Fact]
	public void twoChestsSetTheBonusGameAndTheNextSpinClearsIt() {
		show(CHEST, LEMON, PLUM, PLUM, LEMON, MELON, CHERRY, PLUM, LEMON);
		// A single chest does not set BONUS_GAME, while the two below do.
		bars.checkForChests();
		Assert.False(bars.BONUS_GAME);
		show(CHEST, LEMON, PLUM, PLUM, LEMON, CHEST, CHERRY, PLUM, LEMON);
		bars.checkForChests();
		Assert.True(bars.BONUS_GAME);
		bars.startSpinning();
		// startSpinning clears the flag at once. The eight seconds after it let the spin finish
		// before the next test.
		Assert.False(bars.BONUS_GAME);
		Engine.run(8);
	}

	[Fact]
	public void allLinesShowAtTheStartThenTheyCycleAndASingleLineShowsWithItsButtons() {
		// Start is called again to put all nine lines back and show them.
		bars.Start();
		Assert.Equal(9, PlayerController.Data.lines);
		Assert.Equal(Enumerable.Range(0, 9), shownLines());
		bars.cyclePaylines();
		Assert.Equal(1, PlayerController.Data.lines);
		Assert.Equal(new[] { 0 }, shownLines());
		bars.cyclePaylines();
		Assert.Equal(new[] { 0, 1 }, shownLines());
		// 1.6 seconds later the shown lines are hidden again.
		Engine.run(1.6f);
		Assert.Empty(shownLines());
		bars.selectSinglePayline(4, true);
		Assert.Equal(new[] { 4 }, shownLines());
		Assert.Equal(new[] { 8 }, lit(bars.leftButtonLines));
		Assert.Equal(new[] { 0 }, lit(bars.rightButtonLines));
		PlayerController.Player.selectedLines(9);
	}

	[Fact]
	public void theGuessedColourOrTheJokerDoublesTheWinTheOtherRemovesItAndTheCardTurnsBack() {
		bool won = false, lost = false;
		// The card is random, so up to 60 cards are flipped, guessing black and red in turn, until
		// both a win and a loss have been seen.
		for (var i = 0; i < 60 && !(won && lost); i++) {
			var black = i % 2 == 0;
			game.CURRENT_WIN_MULTIPLIER = 10;
			scene.card.ShowCard(black);
			Engine.run(0.2f);
			// The opposite call 0.2 s later must not change the outcome, which is checked against
			// the first colour.
			scene.card.ShowCard(!black);
			Engine.run(0.8f);
			// The sprite name is "card" plus a number: 1–13 win a black guess, 14–26 win a red
			// one, and 27 always wins. For example, card20 on a black guess takes the multiplier
			// from 10 to 0.
			var id = int.Parse(face.sprite.name.Substring(4));
			var guessed = id == 27 || (black ? id < 14 : id >= 14);
			Assert.Equal(guessed ? 20 : 0, game.CURRENT_WIN_MULTIPLIER);
			// noWinSmile's x scale is 1 only after a loss.
			Assert.Equal(guessed ? 0 : 1, scene.card.noWinSmile.localScale.x);
			won |= guessed;
			lost |= !guessed;
			Engine.run(2.5f);
			Assert.False(scene.card.cardVisible);
			// After 2.5 more seconds the card is hidden and shows card0 again.
			Assert.Equal("card0", face.sprite.name);
		}
		Assert.True(won && lost);
	}

	[Fact]
	public void thePaytableStandsASpinStillAndTheSpinEndsLaterByThatTime() {
		bars.startSpinning();
		Engine.run(3.4f);
		// The paytable opens 3.4 s into the spin.
		game.onShowSubmenu(scene.paytableWindow);
		Assert.Equal(GameState.PAYTABLE, GameController.currentState);
		// The reel positions are recorded. Two seconds later they must be unchanged, with the spin
		// sound stopped.
		var stood = positions();
		Engine.run(2);
		Assert.Equal(stood, positions());
		Assert.False(bars.spinSound.isPlaying);
		scene.paytableWindow.GetComponent<AnimationSubscreen>().HidePaylines();
		Engine.run(0.6f);
		Assert.Equal(GameState.SPINNING, GameController.currentState);
		Assert.True(bars.spinSound.isPlaying);
		Engine.run(1.5f);
		// 7.5 s after the open, the spin still runs, and it ends within 2.5 more. The time the
		// paytable stood is not counted toward the spin.
		Assert.Equal(GameState.SPINNING, GameController.currentState);
		Engine.run(2.5f);
		Assert.Equal(GameState.SPINNING_FINISHED, GameController.currentState);
	}

	[Fact]
	public void aWindowSlidesInNextSlidesItOutRightAndBackAndCloseSlidesItAway() {
		var window = scene.menuWindow;
		var dialog = window.GetComponent<AnimationSubscreen>();
		var before = GameController.currentState;
		game.transform.localPosition = new Vector3(0, 960, 0); // the canvas away from the world's origin
		try {
			game.onShowSubmenu(window);
			Engine.run(0.5f);
			dialog.HideDialog();
			Engine.run(0.2f);
			// Despite the canvas offset of 960, the window ends at local x −1080 and y 0, so the
			// slide works in local coordinates.
			Assert.Equal(-1080, window.transform.localPosition.x);
			Assert.Equal(0, window.transform.localPosition.y);
			dialog.HidePaylines();
			Engine.run(0.2f);
		} finally {
			game.transform.localPosition = new Vector3(0, 0, 0);
		}
		game.onShowSubmenu(window);
		Assert.Equal(GameState.MENU, GameController.currentState);
		Assert.True(dialog.background.gameObject.activeSelf);
		// Opening sets MENU, shows the background, starts the window at −1080, and slides it to 0
		// within 0.5 s.
		Assert.Equal(-1080, window.transform.position.x);
		Engine.run(0.5f);
		Assert.Equal(0, window.transform.position.x);
		dialog.HideDialogRightAndShow();
		Engine.run(0.1f);
		// At 0.1 s the window is between 1 and 1079, moving right. It is back at 0 after 0.7 s in
		// all.
		Assert.InRange(window.transform.position.x, 1, 1079);
		Engine.run(0.6f);
		Assert.Equal(0, window.transform.position.x);
		dialog.HidePaylines();
		Engine.run(0.2f);
		// Closing deactivates the window, hides the background, resets x to −1080, and restores
		// the state from before the open.
		Assert.False(window.activeSelf);
		Assert.False(dialog.background.gameObject.activeSelf);
		Assert.Equal(-1080, window.transform.position.x);
		Assert.Equal(before, GameController.currentState);
	}

	[Fact]
	public void theBlurCameraAndTheCanvasMatchFollowTheScreen() {
		// At a height of 1920 the canvas matches by height, and the blur rect is x 0.1204 with
		// width 0.76.
		Assert.Equal(1, scene.scaler.matchWidthOrHeight);
		assertBlurRect(0.1204f, 0.76f);
		Screen.height = 2400;
		try {
			// Start is rerun so the resizer recomputes for the 2400 height, giving x 0.0255 and
			// width 0.95.
			scene.blurResizer.Start();
			assertBlurRect(0.0255f, 0.95f);
			var canvas = new GameObject("Narrower canvas");
			var scaler = canvas.AddComponent<CanvasScaler>();
			canvas.AddComponent<CanvasResizer>();
			// A CanvasResizer added beside a fresh scaler sets its match to 0 at this height.
			Assert.Equal(0, scaler.matchWidthOrHeight);
		} finally {
			// The height is restored and the rect recomputed, so later tests see the original
			// rect.
			Screen.height = 1920;
			scene.blurResizer.Start();
		}
	}

	[Fact]
	public void theTutorialDrawsNoChestOrScatterMakesACherryLineAndShowsTheGuessedColour() {
		// TUTORIAL_ON and tutorialState are static, so the finally resets both.
		GameController.TUTORIAL_ON = true;
		try {
			spinToEnd();
			var visible = scene.visibleItems().Cast<ItemDefinition>().Select(item => item.type).ToList();
			Assert.DoesNotContain(CHEST, visible);
			Assert.DoesNotContain(SCATTER, visible);
			// 25 is the cherry line's multiplier.
			Assert.Equal(25, game.CURRENT_WIN_MAX_SINGLE_MUL);
			GameController.tutorialState = 10;
			Engine.run(4);
			scene.card.ShowCard(false);
			Engine.run(1);
			// With tutorialState 10, a red guess lands on 14–26, which wins a red guess and
			// excludes 27.
			Assert.InRange(int.Parse(face.sprite.name.Substring(4)), 14, 26);
			Engine.run(2.5f);
		} finally {
			GameController.TUTORIAL_ON = false;
			GameController.tutorialState = 0;
		}
	}

	[Fact]
	public void thePaylinesGoToTheTutorialLayerAndBack() {
		var renderers = bars.payLines.SelectMany(line => line.GetComponent<FastLineRenderer>().getRenderers()).ToList();
		bars.bringPaylinesToFront();
		// Front means layer "Tutorial" at order 0; back means "Default" at order −1.
		Assert.All(renderers, r => Assert.Equal(("Tutorial", 0), (r.sortingLayerName, r.sortingOrder)));
		bars.bringPaylinesBack();
		Assert.All(renderers, r => Assert.Equal(("Default", -1), (r.sortingLayerName, r.sortingOrder)));
	}

	void spinToEnd() {
		bars.startSpinning();
		// Eight seconds are enough for a whole spin from a stop, as the assert checks.
		Engine.run(8);
		Assert.Equal(GameState.SPINNING_FINISHED, GameController.currentState);
	}

	// the visible items' types, top row first
	void show(params ItemDefinition.ItemType[] types) {
		var visible = scene.visibleItems();
		// i/3 is the row and i%3 the reel. For example, index 5 maps to [1, 2], the middle row's
		// third reel.
		for (var i = 0; i < 9; i++) visible[i / 3, i % 3].type = types[i];
	}

	IEnumerable<RectTransform> items(int reel) {
		var container = bars.spinItemsContainer[reel].transform;
		return Enumerable.Range(0, container.childCount).Select(i => (RectTransform)container.GetChild(i));
	}

	bool onRows(int reel) {
		// A reel rests when every item's y is a whole multiple of GameScene.ROW.
		return items(reel).All(item => item.anchoredPosition.y % GameScene.ROW == 0);
	}

	// how far the first reel moves down in a frame
	float reelStep() {
		var before = items(0).Select(item => item.anchoredPosition.y).ToList();
		Engine.run(Engine.STEP);
		// Zip pairs each item's y before and after the frame by child order, and the largest drop
		// is taken.
		return before.Zip(items(0), (y, item) => y - item.anchoredPosition.y).Max();
	}

	List<float> positions() {
		return Enumerable.Range(0, 3).SelectMany(reel => items(reel)).Select(item => item.anchoredPosition.y).ToList();
	}

	IEnumerable<int> shownLines() {
		return Enumerable.Range(0, 9).Where(i => bars.payLines[i].activeSelf);
	}

	IEnumerable<int> lit(List<Button> buttons) {
		// A button counts as lit when its sprite is named "line lit".
		return Enumerable.Range(0, 9).Where(i => buttons[i].image.sprite.name == "line lit");
	}

	void assertBlurRect(float x, float width) {
		var rect = scene.blurCamera.rect;
		Assert.Equal(x, rect.x, 3);
		// y and height are compared exactly, while x and width are compared to three decimals.
		Assert.Equal(0.375f, rect.y);
		Assert.Equal(width, rect.width, 3);
		Assert.Equal(0.383f, rect.height);
	}
}
