// The scene that the Unity editor would hold, built in code (the host's part): blank placeholder sprites, the
// fields that the editor sets, all under an inactive root that is activated once they are set, as a scene load does.
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using DigitalRuby.FastLineRenderer;

public class GameScene {

	public const float REEL_X = 270, ROW = 200;
	public GameObject paytableWindow, menuWindow, paytableButton;
	public GameController game;
	public GameBarsController bars;
	public Card card;
	public AnimationWin win;
	public CanvasScaler scaler;
	public Camera blurCamera;
	public BlurCameraResizer blurResizer;
	public List<TriggerScript> triggers = new List<TriggerScript>();

	// spinItems' order, as the tutorial's forced items need it
	static readonly ItemDefinition.ItemType[] ITEMS = {
		ItemDefinition.ItemType.LEMON, ItemDefinition.ItemType.WILD, ItemDefinition.ItemType.BAR1, ItemDefinition.ItemType.BAR2,
		ItemDefinition.ItemType.BAR3, ItemDefinition.ItemType.SCATTER, ItemDefinition.ItemType.MELON, ItemDefinition.ItemType.PINEAPPLE,
		ItemDefinition.ItemType.PLUM, ItemDefinition.ItemType.CHEST, ItemDefinition.ItemType.CHERRY
	};

	public GameScene() {
		var root = new GameObject("Scene");
		root.SetActive(false);
		add(root, "Main Camera").AddComponent<Camera>();

		var canvas = add(root, "Canvas", 1080, 1920);
		scaler = canvas.AddComponent<CanvasScaler>();
		canvas.AddComponent<CanvasResizer>();
		game = canvas.AddComponent<GameController>();

		var reels = add(canvas, "Reels", 820, 600);
		var gameObject = add(root, "Game");
		gameObject.AddComponent<PlayerController>();
		bars = gameObject.AddComponent<GameBarsController>();
		bars.spinSound = gameObject.AddComponent<AudioSource>();
		bars.bubonPanels = new GameObject[3];
		bars.spinItemsContainer = new List<GameObject>();
		for (var reel = 0; reel < 3; reel++) {
			var x = (reel - 1) * REEL_X;
			bars.bubonPanels[reel] = add(reels, "Panel " + reel, 260, 600, x);
			bars.spinItemsContainer.Add(add(reels, "Container " + reel));
			var trigger = add(reels, "Trigger " + reel, 40, 20, x, -2 * ROW);
			var box = trigger.AddComponent<BoxCollider2D>();
			box.size = new Vector2(40, 20);
			box.isTrigger = true;
			triggers.Add(trigger.AddComponent<TriggerScript>());
			set(bars, "trigger" + reel, trigger);
		}
		for (var line = 1; line <= 9; line++) {
			var payline = add(reels, "Payline " + line);
			payline.AddComponent<FastLineRenderer>();
			payline.AddComponent<AnimationPaylines>();
			bars.payLines.Add(payline);
			bars.leftButtonLines.Add(lineButton(canvas, "Left line button " + line, -460));
			bars.rightButtonLines.Add(lineButton(canvas, "Right line button " + line, 460));
		}

		var items = add(root, "Items");
		items.SetActive(false);
		foreach (var type in ITEMS) {
			var item = add(items, type.ToString(), 180, 180);
			var image = item.AddComponent<Image>();
			image.sprite = new Sprite(type.ToString());
			var definition = item.AddComponent<ItemDefinition>();
			definition.type = type;
			definition.probability = type == ItemDefinition.ItemType.WILD ? 30 : type >= ItemDefinition.ItemType.SCATTER ? 50 : 100;
			var animation = item.AddComponent<AnimationScriptItem>();
			animation.onDefault = new Sprite(type + " lit");
			animation.offDefault = image.sprite;
			animation.interval = 0.2f;
			item.AddComponent<BoxCollider2D>().size = new Vector2(20, 20);
			item.AddComponent<Rigidbody2D>();
			bars.spinItems.Add(item);
		}

		var cardObject = add(canvas, "Card", 300, 420, 0, -700);
		cardObject.AddComponent<Image>();
		card = cardObject.AddComponent<Card>();
		card.flipSound = cardObject.AddComponent<AudioSource>();
		card.loseSound = add(cardObject, "Lose sound").AddComponent<AudioSource>();
		card.noWinSmile = add(canvas, "No win smile", 200, 200, 0, -3.4791667f).transform;
		var cardSprites = new Sprite[28];
		for (var i = 0; i < cardSprites.Length; i++) cardSprites[i] = new Sprite("card" + i);
		set(card, "cardSprite", cardSprites);

		var winObject = add(canvas, "Win", 1080, 600);
		winObject.SetActive(false);
		win = winObject.AddComponent<AnimationWin>();
		win.winParticles = add(winObject, "Particles").AddComponent<ParticleSystem>();
		win.leftGun = gun(winObject, "Left gun");
		win.rightGun = gun(winObject, "Right gun");
		win.winSound = winObject.AddComponent<AudioSource>();
		win.greatWinSound = add(winObject, "Great win sound").AddComponent<AudioSource>();
		win.jackpotSound = add(winObject, "Jackpot sound").AddComponent<AudioSource>();

		paytableButton = menuButton(canvas, "Paytable button");
		paytableWindow = window(canvas, "Paytable");
		menuWindow = window(canvas, "Menu");
		game.paytableButton = paytableButton;
		game.pauseButton = menuButton(canvas, "Pause button");
		game.paytablePaylinesWindow = paytableWindow;
		game.gameBarsController = bars;
		game.animationWin = win;

		var blur = add(root, "Blur Camera");
		blurCamera = blur.AddComponent<Camera>();
		blurResizer = blur.AddComponent<BlurCameraResizer>();
		set(blurResizer, "resizeToThisObject", reels);

		root.SetActive(true);
	}

	// The visible items, [row, reel], top row first: on each reel, the item nearest to each row.
	public ItemDefinition[,] visibleItems() {
		var visible = new ItemDefinition[3, 3];
		for (var reel = 0; reel < 3; reel++) {
			var container = bars.spinItemsContainer[reel].transform;
			for (var row = 0; row < 3; row++) {
				var best = float.MaxValue;
				for (var i = 0; i < container.childCount; i++) {
					var distance = System.Math.Abs(((RectTransform)container.GetChild(i)).anchoredPosition.y - (1 - row) * ROW);
					if (distance < best) {
						best = distance;
						visible[row, reel] = container.GetChild(i).GetComponent<ItemDefinition>();
					}
				}
			}
		}
		return visible;
	}

	public static GameObject add(GameObject parent, string name, float width = 0, float height = 0, float x = 0, float y = 0) {
		var go = new GameObject(name);
		go.transform.SetParent(parent.transform, false);
		var rect = go.GetComponent<RectTransform>();
		rect.rect = new Rect(0, 0, width, height);
		rect.anchoredPosition = new Vector2(x, y);
		return go;
	}

	// a private [SerializeField], as the editor sets it
	static void set(object target, string field, object value) {
		target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
	}

	static Button lineButton(GameObject canvas, string name, float x) {
		var go = add(canvas, name, 60, 60, x);
		var button = go.AddComponent<Button>();
		button.image = go.AddComponent<Image>();
		button.spriteState = new SpriteState { pressedSprite = new Sprite("line lit"), disabledSprite = new Sprite("line off") };
		return button;
	}

	static GameObject menuButton(GameObject canvas, string name) {
		var go = add(canvas, name, 120, 120);
		go.AddComponent<Button>().image = go.AddComponent<Image>();
		var look = go.AddComponent<AnimationScriptButton>();
		look.onDefault = new Sprite(name + " lit");
		look.offDefault = new Sprite(name);
		return go;
	}

	static RectTransform gun(GameObject parent, string name) {
		var go = add(parent, name, 300, 200);
		add(go, name + " particles").AddComponent<ParticleSystem>();
		return go.GetComponent<RectTransform>();
	}

	// starts off the screen on the left, and slides in when activated
	static GameObject window(GameObject canvas, string name) {
		var background = add(canvas, name + " background", 1080, 1920, 0, 1920);
		background.SetActive(false);
		var go = add(canvas, name + " window", 1000, 1400, -1080);
		go.SetActive(false);
		go.AddComponent<AnimationSubscreen>().background = background.transform;
		return go;
	}
}
