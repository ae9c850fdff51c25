// The start: builds the scene, runs the engine's frames and takes the player's clicks as typed commands.
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;

if (args.Length > 0) {
	var size = args[0].Split('x');
	if (size.Length != 2 || !int.TryParse(size[0], out Screen.width) || !int.TryParse(size[1], out Screen.height) || Screen.width <= 0 || Screen.height <= 0) {
		Console.Error.WriteLine("usage: dotnet run --project example [WIDTHxHEIGHT]");
		return 2;
	}
}

var scene = new GameScene();
Engine.run(Engine.STEP);
var r = scene.blurCamera.rect;
Console.WriteLine($"screen {Screen.width}x{Screen.height}: blur camera rect ({r.x:0.####}, {r.y:0.####}, {r.width:0.####}, {r.height:0.####}), canvas match {scene.scaler.matchWidthOrHeight}");
Console.WriteLine("commands: spin, lines, line N, black, red, paytable, menu, close, next, wait S");
show(scene);

string line;
while ((line = Console.ReadLine()) != null) {
	Console.WriteLine("> " + line);
	var refusal = run(scene, line.Split(' ', StringSplitOptions.RemoveEmptyEntries));
	if (refusal != null) {
		Console.WriteLine(refusal);
	} else {
		show(scene);
	}
}
return 0;

// The method that the scene's button calls, then a second of game time; or why nothing was done.
static string run(GameScene scene, string[] words) {
	var command = words.Length > 0 ? words[0] : "";
	var window = scene.paytableWindow.activeSelf ? scene.paytableWindow : scene.menuWindow.activeSelf ? scene.menuWindow : null;
	if (window != null && command != "close" && command != "next" && command != "wait") return "a window is open: close it first";
	switch (command) {
		case "spin":
			if (GameController.currentState == GameState.SPINNING) return "the reels are spinning";
			scene.bars.startSpinning();
			break;
		case "lines":
			scene.bars.cyclePaylines();
			break;
		case "line":
			if (words.Length < 2 || !int.TryParse(words[1], out var number) || number < 1 || number > 9) return "line takes a number from 1 to 9";
			scene.bars.selectSinglePayline(number - 1, true);
			break;
		case "black":
		case "red":
			scene.card.ShowCard(command == "black");
			break;
		case "paytable":
			scene.game.onShowSubmenu(scene.paytableWindow);
			break;
		case "menu":
			scene.game.onShowSubmenu(scene.menuWindow);
			break;
		case "close":
		case "next":
			if (window == null) return "no window is open";
			if (command == "close") window.GetComponent<AnimationSubscreen>().HidePaylines();
			else window.GetComponent<AnimationSubscreen>().HideDialogRightAndShow();
			break;
		case "wait":
			if (words.Length < 2 || !float.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out var seconds) || seconds < 0) return "wait takes a number of seconds";
			Engine.run(seconds);
			return null;
		default:
			return "unknown command: " + string.Join(" ", words);
	}
	Engine.run(1);
	return null;
}

static void show(GameScene scene) {
	var visible = scene.visibleItems();
	for (var row = 0; row < 3; row++) {
		Console.WriteLine("  | " + string.Join(" ", Enumerable.Range(0, 3).Select(reel => visible[row, reel].type.ToString().PadRight(9))));
	}
	var shown = Enumerable.Range(1, 9).Where(n => scene.bars.payLines[n - 1].activeSelf);
	var window = new[] { scene.paytableWindow, scene.menuWindow }.FirstOrDefault(w => w.activeSelf);
	Console.WriteLine($"  state {GameController.currentState}, lines {PlayerController.Data.lines} (shown: {string.Join(" ", shown)}), win {scene.game.CURRENT_WIN_MULTIPLIER}, free spins {PlayerController.Data.numberOfFreeSpins}, bonus {scene.bars.BONUS_GAME}"
		+ (scene.card.cardVisible ? ", card " + scene.card.GetComponent<UnityEngine.UI.Image>().sprite.name : "")
		+ (window != null ? $", {window.name} at x {window.transform.position.x}" : ""));
}
