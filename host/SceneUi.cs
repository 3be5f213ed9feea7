// The scene's UI: the room buttons and the windows they open (market, miniatures, the final miniature,
// info, settings), the sell-or-keep panel, the money and creativity counters, the mood indicator, the tooltips and
// the saving label. Labels carry keys of Localization.csv; clickable things have plain unique names
// (listed in README.md). Fields of the systems' and the world's components that point at the UI are set here.
using System.Collections.Generic;
using System.Linq;
using Assets.SimpleLocalization.Scripts;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scene
{
	/// <summary>
	/// The screen root, sized 1920 by 1080, that holds every window, the sell panel, the saving
	/// label and the debug freshness meter.
	/// </summary>
	public static GameObject Canvas;
	public static MenuWindowsController MenuWindowsController;
	public static RoomButtonsController RoomButtonsController;
	public static MarketUiController MarketUiController;
	public static BuyMenuSystem BuyMenuSystem;
	/// <summary>
	/// Each pair is the ordinary miniatures window and the Kevil window; each window builds its own
	/// MiniatureMenuSystem, which is then found among that window's children.
	/// </summary>
	public static MiniaturesUiController MiniaturesUiController, KevilMiniaturesUiController;
	public static MiniatureMenuSystem MiniatureMenuSystem, KevilMiniatureMenuSystem;
	public static InfoUiController InfoUiController;
	public static SettingsUiController SettingsUiController;
	public static LanguageSwitcher LanguageSwitcher;
	public static SellSaveMiniatureController SellSaveMiniatureController;
	/// <summary>
	/// Sprite-digit counters over the rooms; BuildUi hands MoneyDigits to MoneyService and
	/// CreativityDigits to PlayerStatsSystem.
	/// </summary>
	public static DigitsVisual MoneyDigits, CreativityDigits;
	public static FreshIndicator FreshIndicator;

	// Market categories: the title key is inventory_<name>; every catalogue item is in one of them.
	static readonly (string name, EHomeItem[] types)[] MarketCategories =
	{
		("furniture", new[] { EHomeItem.Bed, EHomeItem.Armchair, EHomeItem.Lamp_1, EHomeItem.Lamp_2 }),
		("tech", new[] { EHomeItem.TV, EHomeItem.Console, EHomeItem.Computer, EHomeItem.Coffee, EHomeItem.Alarm }),
		("decor", new[] { EHomeItem.Plant, EHomeItem.Katana }),
		("hobby", new[] { EHomeItem.Photo, EHomeItem.Warhammer, EHomeItem.StarWars, EHomeItem.Terminator }),
		("pets", new[] { EHomeItem.Cat, EHomeItem.Fish }),
		("special", new[] { EHomeItem.Suitcase }),
	};

	// Freshness ranges [from, to) of the mood indicator (freshness runs 0..MaxFreshOverLimit).
	static readonly (MoodPhase phase, float from, float to)[] MoodRanges =
	{
		(MoodPhase.burnout, 0f, 1f), (MoodPhase.unhappy, 1f, 25f), (MoodPhase.halfUnhappy, 25f, 50f),
		(MoodPhase.halfHappy, 50f, 75f), (MoodPhase.happy, 75f, 100f), (MoodPhase.lazy, 100f, 1000f),
	};

	/// <summary>
	/// Every UiLabel adds its label to one of these lists, chosen by its title flag: titles go to
	/// _titleTexts and the rest to _plainTexts. Both lists go to LocalizedFontSwitcher. They must
	/// exist before the first UiLabel call, or that call would hit a null list.
	/// </summary>
	static List<TextMeshProUGUI> _plainTexts, _titleTexts;
	/// <summary>
	/// Font assets made in code with only a name set; UiLabel gives every label one of the two, and
	/// FontPair puts both into each language's pair.
	/// </summary>
	static TMP_FontAsset _electrolize, _impact;

	/// <summary>
	/// Runs after BuildSystems, whose systems it wires at the end, and it reads MainCamera and
	/// Suitcase, which must already be set. References fix the order: room buttons before the
	/// windows that grow out of them, and windows before MenuWindowsController. LanguageSwitcher,
	/// made in BuildSettings, must exist before the font switcher receives it.
	/// </summary>
	static partial void BuildUi()
	{
		_plainTexts = new List<TextMeshProUGUI>();
		_titleTexts = new List<TextMeshProUGUI>();
		_electrolize = new TMP_FontAsset { name = "Electrolize" };
		_impact = new TMP_FontAsset { name = "Impact" };
		Add<LanguageController>(Obj("LanguageController"));
		// One font pair for each ELanguages value, built by FontPair; this component's
		// _languageSwitcher is filled near the end of BuildUi, because that switcher does not
		// exist yet at this point.
		LocalizedFontSwitcher fontSwitcher = Add<LocalizedFontSwitcher>(Obj("LocalizedFontSwitcher"), "_electrolize", _electrolize, "_impact", _impact,
			"_textsUsingElectrolize", _plainTexts, "_textsUsingImpact", _titleTexts,
			"_fontPairs", System.Enum.GetValues(typeof(ELanguages)).Cast<ELanguages>().Select(FontPair).ToList());

		// The room buttons over the rooms (world space); each toggles its window.
		GameObject roomButtons = UiObj("RoomButtons", null);
		// The room buttons get a Canvas of their own, separate from the main Canvas built below.
		Add<Canvas>(roomButtons);
		// Keyed by menu type, so Window can look up the button a window grows from. ToDictionary
		// throws on a repeated type, so each EMenuTypes appears once. Buttons are 2 units apart at
		// height 3, from x -4 (market) to 4 (Kevil).
		var rooms = new (string name, EMenuTypes type, string key, float x)[]
		{
			("MarketButton", EMenuTypes.market, "market", -4f), ("MiniaturesButton", EMenuTypes.miniature, "miniatures", -2f),
			("InfoButton", EMenuTypes.info, "info", 0f), ("SettingsButton", EMenuTypes.settings, "settings", 2f),
			("KevilButton", EMenuTypes.opusMagnum, "group_opusMagnum", 4f),
		}.ToDictionary(r => r.type, r =>
		{
			Button button = UiButton(r.name, roomButtons, r.key);
			button.transform.position = new Vector3(r.x, 3f, 0f);
			// Only the opusMagnum (Kevil) button starts hidden; the other four start shown.
			button.gameObject.SetActive(r.type != EMenuTypes.opusMagnum);
			Add<RoomButton>(button.gameObject, "_menuType", r.type);
			// The hover notifier is created inline and passed to ButtonAnimation; the same
			// notifier is collected for RoomButtonsController below.
			Add<ButtonAnimation>(button.gameObject, "_hoverEventNotifier", Add<HoverEventNotifier>(button.gameObject));
			return button;
		});
		RoomButtonsController = Add<RoomButtonsController>(roomButtons, "_hoverEventNotifiers", rooms.Values.Select(b => b.GetComponent<HoverEventNotifier>()).ToArray());
		// The new-group badge is a label on the miniatures button and starts hidden;
		// NewGroupOpenNotifier receives it as _notifier.
		GameObject badge = UiLabel("NewGroupBadge", rooms[EMenuTypes.miniature].gameObject, "new_group", y: 40f).gameObject;
		badge.SetActive(false);

		Canvas = UiObj("Canvas", null);
		Add<Canvas>(Canvas);
		((RectTransform)Canvas.transform).sizeDelta = new Vector2(1920f, 1080f);
		// Every Window call adds to this list, which becomes MenuWindowsController's _menuWindows;
		// a window made any other way would not be in it.
		List<MenuWindow> windows = new List<MenuWindow>();
		// A window that grows out of its room button; the settings' title is a legacy Text localized by LocalizedText.
		MenuWindow Window(string prefix, EMenuTypes type, string titleKey, out CanvasGroup title)
		{
			// Builds a 900 by 600 window whose title sits 260 up and serves as the drag area. Its
			// ShowPanelAnimation starts from the room button of the same type, so rooms must
			// contain that type. The settings title is not a UiLabel, so it joins neither font
			// list. Its CanvasGroup is returned through title like the others.
			GameObject go = UiObj(prefix + "Window", Canvas);
			RectTransform rect = (RectTransform)go.transform;
			rect.sizeDelta = new Vector2(900f, 600f);
			GameObject label = type == EMenuTypes.settings ? UiObj(prefix + "Title", go, y: 260f) : UiLabel(prefix + "Title", go, titleKey, title: true, y: 260f).gameObject;
			if (type == EMenuTypes.settings)
				Add<LocalizedText>(label, "LocalizationKey", titleKey);
			title = Add<CanvasGroup>(label);
			ShowPanelAnimation animation = Add<ShowPanelAnimation>(go, "_rectTransform", rect,
				"_transformButton", rooms[type].transform, "_worldSpaceCamera", MainCamera);
			Add<UIDrag>(go, "_dragArea", label.transform);
			// The close button has the fixed text X and no key. At (420, 260) it sits near the
			// top-right corner of the window, whose half sizes are 450 and 300.
			MenuWindow window = Add<MenuWindow>(go, "_menuType", type, "_exitButton", UiButton(prefix + "Close", go, null, "X", 420f, 260f),
				"_rectTransform", rect, "_showPanelAnimation", animation);
			windows.Add(window);
			return window;
		}

		// BuildMarket gets the window and its title group; that group becomes the market's
		// _titleCanvasGroup.
		MarketUiController = BuildMarket(Window("Market", EMenuTypes.market, "market", out CanvasGroup marketTitle), marketTitle);
		MenuWindow miniWindow = Window("Miniatures", EMenuTypes.miniature, "miniatures", out CanvasGroup miniTitle);
		// The ordinary window lists the first six EMiniatureType values, cast from 0 to 5; the
		// Kevil window below lists only opusMagnum.
		MiniaturesUiController = BuildMiniatures(miniWindow, miniTitle, "Mini", Enumerable.Range(0, 6).Select(i => (EMiniatureType)i).ToArray());
		// The menu system sits on the window's menu object, which BuildMiniatures creates
		// inactive. The search therefore passes true to include inactive children; without it
		// nothing would be found.
		MiniatureMenuSystem = MiniaturesUiController.GetComponentInChildren<MiniatureMenuSystem>(true);
		MenuWindow kevilWindow = Window("Kevil", EMenuTypes.opusMagnum, "group_opusMagnum", out CanvasGroup kevilTitle);
		KevilMiniaturesUiController = BuildMiniatures(kevilWindow, kevilTitle, "Kevil", new[] { EMiniatureType.opusMagnum });
		KevilMiniatureMenuSystem = KevilMiniaturesUiController.GetComponentInChildren<MiniatureMenuSystem>(true);
		// The info and settings windows discard their title groups, because their controllers take
		// none.
		InfoUiController = BuildInfo(Window("Info", EMenuTypes.info, "info", out _));
		SettingsUiController = BuildSettings(Window("Settings", EMenuTypes.settings, "settings", out _));

		SellSaveMiniatureController = BuildSellPanel();
		// Hidden at start; Debugger receives it as _saving.
		TextMeshProUGUI saving = UiLabel("Saving", Canvas, "saving", y: -500f, active: false);
		// Made after all five windows because it takes the full windows list and every window's
		// controller as a UiIniter.
		MenuWindowsController = Add<MenuWindowsController>(UiObj("MenuWindowsController", Canvas), "_menuWindows", windows,
			"_uiIniters", new List<UiIniter> { MarketUiController, MiniaturesUiController, KevilMiniaturesUiController, InfoUiController, SettingsUiController },
			"_infoUiController", InfoUiController);

		// Needs Canvas to exist because the debug freshness meter is parented to it; the meter is
		// passed back out for Debugger.
		BuildHud(out FreshUiMeter freshMeter);
		BuildSuitcaseTooltip();
		// LanguageSwitcher is only set by BuildSettings above, so this field could not be given
		// when the font switcher was added.
		Set(fontSwitcher, "_languageSwitcher", LanguageSwitcher);

		// The systems' references into the UI.
		BaseInfoController baseInfo = InfoUiController.GetComponentInChildren<BaseInfoController>(true);
		// Found through BaseInfoController because BuildInfo keeps the fresh row as a local;
		// FinalSystem and AlarmController both receive it.
		BaseInfoFreshSliderController freshSlider = baseInfo.GetComponentInChildren<BaseInfoFreshSliderController>(true);
		Set(MoneyService, "_digitsVisual", MoneyDigits);
		Set(PlayerStatsSystem, "_digitsVisual", CreativityDigits);
		// SaveSystem gets the ordinary window's menu system, not the Kevil one.
		Set(SaveSystem, "_marketUiController", MarketUiController, "_miniatureMenuSystem", MiniatureMenuSystem);
		// FinalSystem receives the Kevil room button's animation, the Kevil menu's visual and both
		// miniatures controllers. It also gets the info view's fresh row and base controller.
		Set(FinalSystem, "_kevilMenuButton", rooms[EMenuTypes.opusMagnum].GetComponent<ButtonAnimation>(),
			"_miniatureMenuVisual", KevilMiniatureMenuSystem.GetComponent<MiniatureMenuVisual>(), "_baseInfoFreshSliderController", freshSlider,
			"_miniaturesUiController", MiniaturesUiController, "_miniaturesUiControllerKevil", KevilMiniaturesUiController, "_baseInfoController", baseInfo);
		Set(AlarmController, "_baseInfoFreshSliderController", freshSlider);
		Set(NewGroupOpenNotifier, "_notifier", badge, "_miniatureMeneAnimation", miniWindow.GetComponent<ShowPanelAnimation>());
		// The buy button is searched with inactive children included because the buy menu starts
		// inactive; its HoverEventNotifier is the one BuildMarket added.
		Set(SoundManager, "_marketUiController", MarketUiController, "_roomButtonsController", RoomButtonsController,
			"_buyUpgradeButton", BuyMenuSystem.GetComponentInChildren<BuyButton>(true).GetComponent<HoverEventNotifier>());
		Set(Debugger, "_saving", saving, "_fresh", freshMeter);
	}

	/// <summary>
	/// Fills the market window with a grid of category buttons and a hidden buy screen, then wires
	/// MarketUiController, BuyMenuVisual and BuyMenuSystem to one another.
	/// </summary>
	static MarketUiController BuildMarket(MenuWindow window, CanvasGroup title)
	{
		GameObject go = window.gameObject;
		GameObject categories = UiObj("Categories", go);
		MarketButtonUi[] buttons = MarketCategories.Select((c, i) =>
		{
			// Three columns 250 apart and rows 200 apart: category 0 lands at (-250, 100), 2 at
			// (250, 100) and 4 at (0, -100), so the six categories fill two rows.
			float x = -250f + i % 3 * 250f, y = 100f - i / 3 * 200f;
			Button button = UiButton("Category_" + c.name, categories, "inventory_" + c.name, x: x, y: y);
			// Each category gets a child mask, disabled at start, whose image is fully transparent
			// white.
			GameObject mask = UiObj("Mask", button.gameObject);
			Mask outsideMask = Add<Mask>(mask);
			outsideMask.enabled = false;
			// Three hide markers per button, all in its column: HideTop 80 above it, HideOutside
			// at y 420 and HideInside at y 300. The title key is inventory_ plus the category
			// name.
			return Add<MarketButtonUi>(button.gameObject, "_inventoryTypes", c.types, "_inventoryTitle", "inventory_" + c.name,
				"_hidePosition", UiMarker("HideTop", categories, x, y + 80f), "_hidePositionOutside", UiMarker("HideOutside", categories, x, 420f),
				"_hidePositionInside", UiMarker("HideInside", categories, x, 300f), "_button", button, "_rectTransform", button.transform,
				"_outsideMask", outsideMask, "_outsideMaskImage", Add<Image>(mask, "color", new Color(1f, 1f, 1f, 0f)),
				"_canvasGroup", Add<CanvasGroup>(button.gameObject), "_hoverEventNotifier", Add<HoverEventNotifier>(button.gameObject));
		}).ToArray();

		// The buy screen of a category, shown once one is chosen; its controls start at their hidden places.
		GameObject menu = UiObj("BuyMenu", go, active: false);
		Add<BuyMenu>(menu);
		Button back = UiButton("MarketBack", menu, "back", x: -600f, y: 260f);
		GameObject preview = UiObj("PreviewWindow", menu, y: 40f);
		RectTransform previews = (RectTransform)UiObj("Previews", preview).transform;
		TextMeshProUGUI price = UiLabel("Price", menu, null, y: -120f);
		Button buy = UiButton("BuyButton", menu, "buy", x: 0f, y: -200f);
		// UiButton puts the label and the Button on one object, so GetComponent here finds the
		// button's own text.
		Add<BuyButton>(buy.gameObject, "_buttonText", buy.GetComponent<TextMeshProUGUI>(), "_button", buy);
		Add<HoverEventNotifier>(buy.gameObject);
		// Only the buy button's own label is tinted.
		Add<UIButtonColorGroup>(buy.gameObject, "_button", buy, "graphicsToTint", new List<Graphic> { buy.GetComponent<TextMeshProUGUI>() });
		// The arrow buttons are made at x -600 and 600 with fixed texts; their shown places are
		// the markers at -380 and 380 below.
		Button left = UiButton("MarketLeft", menu, null, "<", -600f, 40f), right = UiButton("MarketRight", menu, null, ">", 600f, 40f);
		GameObject stats = UiObj("Stats", menu, y: -60f);
		UiLabel("RestLabel", stats, "freshness", x: -200f);
		UiLabel("CreativityLabel", stats, "creativity", x: 100f);
		// Five boxes per stat, with box i placed at x + 20i: the Rest boxes run from -130 to -50
		// and the Creativity boxes from 170 to 250.
		Image[] Boxes(string name, float x) => Enumerable.Range(1, 5).Select(i => UiImage($"{name}_{i}", stats, "stat_box", x + i * 20f)).ToArray();
		StatsVisual statsVisual = Add<StatsVisual>(stats, "_freshBoxes", Boxes("Rest", -150f), "_creativityBoxes", Boxes("Creativity", 150f));
		// Each moving control is passed with its marker; the buy button's hidden place is 400
		// below the centre and the preview's is 600 below.
		BuyMenuVisual visual = Add<BuyMenuVisual>(menu, "_canvasGroup", Add<CanvasGroup>(menu), "_purchaseButtonRectTransform", buy.transform,
			"_purchaseButtonHiddenPosition", UiMarker("BuyButtonHidden", menu, 0f, -400f), "_leftArrowButton", left,
			"_leftArrowShowPosition", UiMarker("LeftArrowShown", menu, -380f, 40f), "_rightArrowButton", right,
			"_rightArrowShowPosition", UiMarker("RightArrowShown", menu, 380f, 40f), "_backButton", back,
			"_backButtonShowPosition", UiMarker("BackShown", menu, -380f, 260f), "_previewTransform", preview.transform,
			"_previewHiddenPosition", UiMarker("PreviewHidden", menu, 0f, -600f), "_price", price, "_movePanel", previews);
		// The market and the buy system reference each other, so the market is added first and
		// gets _buyMenuSystem once the system exists.
		MarketUiController market = Add<MarketUiController>(go, "_choosenTransform", categories.transform, "_marketButtonUis", buttons,
			"_buyMenuVisual", visual, "_backButton", back, "_titleCanvasGroup", title);
		// The category title uses the title font; the item title and the price use the plain one.
		BuyMenuSystem = Add<BuyMenuSystem>(menu, "_buyButton", buy.GetComponent<BuyButton>(), "_leftButton", left, "_rightButton", right,
			"_priceText", price, "_titleGlobalText", UiLabel("CategoryTitle", menu, null, title: true, y: 260f),
			"_titleCurrentText", UiLabel("ItemTitle", menu, null, y: 160f), "_previewParent", previews, "_statsVisual", statsVisual,
			"_buyMenuVisual", visual, "_marketUiController", market);
		Set(market, "_buyMenuSystem", BuyMenuSystem);
		// The window's panel controller can only be set once the market exists.
		Set(window, "_pannelUiController", market);
		return market;
	}

	/// <summary>A miniatures window: a button per group (locked until creativity opens it) and the group's shop screen.</summary>
	static MiniaturesUiController BuildMiniatures(MenuWindow window, CanvasGroup title, string prefix, EMiniatureType[] groups)
	{
		GameObject go = window.gameObject;
		GameObject buttonsParent = UiObj("Groups", go);
		MiniatureButtonUi[] buttons = groups.Select((g, i) =>
		{
			// The same three-column grid as the market; the Kevil window's single group sits at
			// (-250, 100).
			float x = -250f + i % 3 * 250f, y = 100f - i / 3 * 200f;
			Button button = UiButton("Group_" + g, buttonsParent, "group_" + g, x: x, y: y);
			GameObject b = button.gameObject;
			// The lock sits 30 below the button's centre, at the same place as the opened counter
			// label. The progress bar image shares y -60 with the creativity counter.
			Image lockImage = UiImage("Lock", b, "lock", y: -30f);
			GameObject mask = UiObj("Mask", b);
			Mask outsideMask = Add<Mask>(mask);
			outsideMask.enabled = false;
			// Starts disabled.
			Image selected = UiImage("SelectedToPaint", b, "selected_to_paint", 60f, 40f);
			selected.enabled = false;
			// Each group button takes its group type, three hide markers like the market's, the
			// lock, both counters, the progress bar, the selected image and a transparent mask.
			MiniatureButtonUi ui = Add<MiniatureButtonUi>(b, "_groupType", g, "_hidePosition", UiMarker("HideTop", buttonsParent, x, y + 80f),
				"_hidePositionOutside", UiMarker("HideOutside", buttonsParent, x, 420f), "_hidePositionInside", UiMarker("HideInside", buttonsParent, x, 300f),
				"_lockImage", lockImage, "_openedMiniaturesCounterTMP", UiLabel("Opened", b, null, y: -30f),
				"_progressBarImage", UiImage("Progress", b, "progress_bar", y: -60f, filled: true), "_creativityCounterTMP", UiLabel("Creativity", b, null, y: -60f),
				"_selectedToPaintImage", selected, "_outsideMask", outsideMask, "_outsideMaskImage", Add<Image>(mask, "color", new Color(1f, 1f, 1f, 0f)),
				"_button", button, "_rectTransform", b.transform, "_canvasGroup", Add<CanvasGroup>(b));
			// A tooltip 70 above the button shows the creativity label and, at x 80, the amount
			// needed; MiniatureButtonCreativityTooltip gets it along with the lock's transform.
			GameObject tooltip = UiObj("Tooltip", b, y: 70f);
			UiLabel("TooltipLabel", tooltip, "creativity");
			Add<MiniatureButtonCreativityTooltip>(b, "_miniatureButtonUi", ui, "_tooltip", tooltip.transform, "_lock", lockImage.transform,
				"_creativityAmountToOpen", UiLabel("NeedCreativity", tooltip, null, x: 80f));
			return ui;
		}).ToArray();

		// The group's shop: the models strip (bought ones, to paint) over the boxes strip (to buy), stats, price and buttons.
		GameObject menu = UiObj(prefix + "Menu", go, active: false);
		Button back = UiButton(prefix + "Back", menu, "back", x: -600f, y: 260f);
		TextMeshProUGUI groupName = UiLabel("GroupName", menu, null, title: true, y: 200f);
		TextMeshProUGUI miniName = UiLabel("MiniatureName", menu, null, y: 160f);
		GameObject preview = UiObj("PreviewWindow", menu, y: 40f);
		// The paint and buy panels share the preview window; Models and Boxes are their strips.
		GameObject paintPanel = UiObj("PaintPanel", preview), buyPanel = UiObj("BuyPanel", preview);
		RectTransform models = (RectTransform)UiObj("Models", paintPanel).transform, boxes = (RectTransform)UiObj("Boxes", buyPanel).transform;
		Image goods = UiImage("GoodsBackground", preview, "goods_background");
		// The unboxing holder starts inactive; the visual receives it as _animatorHolder.
		GameObject unboxing = UiObj("Unboxing", preview, active: false);
		UiImage("UnboxingSparks", unboxing, "unboxing");
		TextMeshProUGUI price = UiLabel("Price", menu, null, y: -120f);
		GameObject saved = UiLabel("InCollection", menu, "in_collection", x: 200f, y: 160f).gameObject;
		GameObject stats = UiObj("Stats", menu, y: -60f);
		UiLabel("PaintTimeLabel", stats, "paint_time", x: -300f);
		UiLabel("BonusLabel", stats, "bonus", x: 0f);
		UiLabel("SellPriceLabel", stats, "price", x: 200f);
		// The time boxes are an empty array, and the hour unit uses the localization key hour.
		MiniaturesStatsVisual statsVisual = Add<MiniaturesStatsVisual>(stats, "_localizationHour", "hour", "_timeBoxes", new Image[0],
			"_sellPrice", UiLabel("SellPrice", stats, null, x: 300f), "_currentWorkTime", UiLabel("CurrentTime", stats, null, x: -200f),
			"_defaultWorkTime", UiLabel("DefaultTime", stats, null, x: -120f), "_bonus", UiLabel("Bonus", stats, null, x: 80f));
		// Each button sits in its panel, so only the one that fits the shown model (bought or not) is seen.
		Button buy = UiButton(prefix + "BuyButton", buyPanel, "open_box", y: -240f);
		Add<BuyButton>(buy.gameObject, "_buttonText", buy.GetComponent<TextMeshProUGUI>(), "_button", buy);
		Add<HoverEventNotifier>(buy.gameObject);
		Add<UIButtonColorGroup>(buy.gameObject, "_button", buy, "graphicsToTint", new List<Graphic> { buy.GetComponent<TextMeshProUGUI>() });
		// The paint button carries two inactive check images at x 80, both given to
		// PaintThisButton.
		Button paint = UiButton(prefix + "PaintThis", paintPanel, "paint_this", y: -240f);
		Image checking = UiImage("CheckAnimation", paint.gameObject, "check_animation", 80f), check = UiImage("Check", paint.gameObject, "check", 80f);
		checking.gameObject.SetActive(false);
		check.gameObject.SetActive(false);
		Button left = UiButton(prefix + "Left", menu, null, "<", -600f, 40f), right = UiButton(prefix + "Right", menu, null, ">", 600f, 40f);
		// Created before the visual and the system, which both take it; its own references to them
		// are set afterwards.
		MiniaturesUiController controller = Add<MiniaturesUiController>(go, "_miniatureButtonsUis", buttons, "_backButton", back, "_titleCanvasGroup", title);
		MiniatureMenuVisual visual = Add<MiniatureMenuVisual>(menu, "_buyButton", buy, "_paintThisButton", paint,
			"_buyButtonHiddenPosition", UiMarker("ButtonHidden", menu, 0f, -400f), "_leftArrowButton", left,
			"_leftArrowShowPosition", UiMarker("LeftArrowShown", menu, -380f, 40f), "_rightArrowButton", right,
			"_rightArrowShowPosition", UiMarker("RightArrowShown", menu, 380f, 40f), "_backButton", back,
			"_backButtonShowPosition", UiMarker("BackShown", menu, -380f, 260f), "_previewTransform", preview.transform,
			"_previewHiddenPosition", UiMarker("PreviewHidden", menu, 0f, -600f), "_statsVisual", statsVisual, "_price", price,
			"_movePanel", models, "_buyMovePanel", boxes, "_buyCanvasGroup", Add<CanvasGroup>(buyPanel), "_paintThisCanvasGroup", Add<CanvasGroup>(paintPanel),
			"_goodsBackground", goods, "_statsCanvasGroup", Add<CanvasGroup>(stats), "_animatorHolder", unboxing, "_canvasGroup", Add<CanvasGroup>(menu));
		MiniatureMenuSystem system = Add<MiniatureMenuSystem>(menu, "_buyButton", buy.GetComponent<BuyButton>(),
			"_paintThisButton", Add<PaintThisButton>(paint.gameObject, "_checkAnimation", checking, "_check", check), "_leftButton", left, "_rightButton", right,
			"_titleGlobalText", title.GetComponent<TextMeshProUGUI>(), "_priceText", price, "_groupNameText", groupName, "_miniatureNameText", miniName,
			"_previewPaintThisParent", models, "_previewBuyParent", boxes, "_miniaturesStatsVisual", statsVisual, "_miniatureMenuVisual", visual,
			"_miniaturesUiController", controller, "_isSaved", saved);
		// The controller's references are filled in now that the visual and the system exist.
		Set(controller, "_miniatureMenuVisual", visual, "_miniatureMenuSystem", system);
		Set(window, "_pannelUiController", controller);
		return controller;
	}

	/// <summary>
	/// Builds the info window's two tabs: base info (money, time, and the fresh, creativity and
	/// work rows) and the statistics list, switched through InfoUiController.
	/// </summary>
	static InfoUiController BuildInfo(MenuWindow window)
	{
		GameObject go = window.gameObject;
		Button infoTab = UiButton("StatsTab", go, "stats", x: -300f, y: 200f), statisticTab = UiButton("StatisticsTab", go, "statistics", x: 300f, y: 200f);

		GameObject info = UiObj("BaseInfo", go);
		// The rows the finale hides; the fresh row stays to show the freedom.
		GameObject stats = UiObj("Stats", info);
		// Adds a row with a name label, a percent label and a filled bar, then adds the slider
		// controller T, which gets the percent label and the bar. Both labels come back through
		// out for callers that need them.
		T SliderRow<T>(string name, GameObject parent, string key, float y, out TextMeshProUGUI label, out TextMeshProUGUI percent) where T : BaseInfoSliderController
		{
			GameObject row = UiObj(name, parent, y: y);
			label = UiLabel(name + "Name", row, key, x: -200f);
			percent = UiLabel(name + "Percent", row, null, x: 200f);
			return Add<T>(row, "_percentText", percent, "_slider", UiImage(name + "Bar", row, "bar", filled: true));
		}
		// The fresh row gets a null key, so its name label has no LocalizeTextTMP; the fresh
		// controller takes that label as _name, along with the name keys of the states below.
		BaseInfoFreshSliderController fresh = SliderRow<BaseInfoFreshSliderController>("Fresh", info, null, 60f, out TextMeshProUGUI freshName, out TextMeshProUGUI freshPercent);
		// Starts hidden.
		Image lazyIcon = UiImage("LazyIcon", fresh.gameObject, "lazy_percent", 200f);
		lazyIcon.gameObject.SetActive(false);
		// Four states, each with an icon sprite, a name key and a colour. Fresh, burnout and lazy
		// also get avatar sprites while freedom has none, and lazy adds the lazy percent image.
		Set(fresh, "_icon", UiImage("FreshIcon", fresh.gameObject, null, -300f), "_avatar", UiImage("Avatar", info, null, 300f, 100f),
			"_name", freshName, "_percent", freshPercent,
			"_freshSprite", Blank("icon_fresh"), "_normalAvatarSprite", Blank("avatar_normal"), "_freshName", "fresh", "_freshColor", new Color(0.45f, 0.85f, 0.45f),
			"_burnoutSprite", Blank("icon_burnout"), "_burnoutAvatarSprite", Blank("avatar_burnout"), "_burnoutName", "burnout", "_burnoutColor", new Color(0.9f, 0.3f, 0.3f),
			"_lazySprite", Blank("icon_lazy"), "_lazyAvatarSprite", Blank("avatar_lazy"), "_lazyPercentImage", lazyIcon, "_lazyName", "lazy",
			"_lazyColor", new Color(0.95f, 0.8f, 0.3f), "_freedomSprite", Blank("icon_freedom"), "_freedomName", "freedom", "_freedomColor", new Color(0.4f, 0.8f, 0.95f));
		BaseInfoSliderController creativity = SliderRow<BaseInfoSliderController>("Creativity", stats, "creativity", 0f, out _, out _);
		BaseInfoSliderController work = SliderRow<BaseInfoSliderController>("Work", stats, "work_progress", -60f, out _, out _);
		// BaseInfoController gets the three rows as initers and the stats group as
		// _finalCanvasGroup; the fresh row sits on info, outside that group.
		BaseInfoController baseInfo = Add<BaseInfoController>(info, "_moneyText", UiLabel("Money", info, null, x: -300f, y: 120f),
			"_timeText", UiLabel("Time", info, null, x: 0f, y: 120f), "_freshSliderController", fresh, "_creativitSliderController", creativity,
			"_currentWorkSliderController", work, "_canvasGroup", Add<CanvasGroup>(info), "_initers", new UiIniter[] { fresh, creativity, work },
			"_finalCanvasGroup", Add<CanvasGroup>(stats));

		// The statistics panel starts fully transparent (alpha 0).
		GameObject statistic = UiObj("Statistic", go);
		// Adds the key's label on the left and returns the value label on the right at the same
		// height.
		TextMeshProUGUI Row(string key, float y)
		{
			UiLabel(key, statistic, key, x: -200f, y: y);
			return UiLabel(key + "_value", statistic, null, x: 200f, y: y);
		}
		// The rows are 50 apart, from y 100 down to -100.
		StatisticController statisticController = Add<StatisticController>(statistic, "_daysCounter", Row("days", 100f), "_boughtItems", Row("bought_items", 50f),
			"_paintedMiniatures", Row("painted_miniatures", 0f), "_savedMiniatures", Row("saved_miniatures", -50f), "_openedPacks", Row("opened_packs", -100f),
			"_canvasGroup", Add<CanvasGroup>(statistic, "alpha", 0f));

		// Each tab has a hidden place 30 above its shown one, at the same x.
		InfoUiController controller = Add<InfoUiController>(go, "_info", baseInfo, "_infoButton", infoTab,
			"_infoButtonHidePosition", UiMarker("StatsTabHidden", go, -300f, 230f), "_infoButtonShowPosition", UiMarker("StatsTabShown", go, -300f, 200f),
			"_statistic", statisticController, "_statisticButton", statisticTab,
			"_statisticButtonHidePosition", UiMarker("StatisticsTabHidden", go, 300f, 230f), "_statisticButtonShowPosition", UiMarker("StatisticsTabShown", go, 300f, 200f));
		Set(window, "_pannelUiController", controller);
		return controller;
	}

	/// <summary>
	/// Builds the settings window with a game panel and a sound panel, each made of
	/// PannelUiController rows, switched by two tabs through SettingsUiController.
	/// </summary>
	static SettingsUiController BuildSettings(MenuWindow window)
	{
		GameObject go = window.gameObject;
		Button gameTab = UiButton("GameTab", go, "game", x: -300f, y: 200f), soundTab = UiButton("SoundTab", go, "sound", x: 300f, y: 200f);
		(Button left, Button right, TextMeshProUGUI name) Switcher(GameObject row, string prefix)
			=> (UiButton(prefix + "Left", row, null, "<", 50f), UiButton(prefix + "Right", row, null, ">", 350f), UiLabel(prefix + "Name", row, null, x: 200f));

		GameObject game = UiObj("GamePanel", go);
		GameObject language = UiObj("Language", game, y: 100f);
		UiLabel("LanguageLabel", language, "language", x: -200f);
		// In the row, the left arrow is at x 50, the name label at 200 and the right arrow at 350.
		var (languageLeft, languageRight, languageName) = Switcher(language, "Language");
		// Stored in the static field here; BuildUi later gives it to the font switcher.
		LanguageSwitcher = Add<LanguageSwitcher>(language, "_leftButton", languageLeft, "_rightButton", languageRight, "_languageText", languageName);
		GameObject onTop = UiObj("PlayOnTop", game, y: 30f);
		UiLabel("PlayOnTopLabel", onTop, "play_on_top", x: -200f);
		PlayOnTop playOnTop = Add<PlayOnTop>(onTop, "_toggle", Add<Toggle>(UiObj("OnTopToggle", onTop, 200f)));
		GameObject monitor = UiObj("Monitor", game, y: -40f);
		GameObject dropdown = UiObj("MonitorDropdown", monitor, 200f);
		// A legacy Dropdown with one empty option and a legacy Text caption; LocalizedDropdown
		// gets a single key, monitor_main, for that one option.
		Add<Dropdown>(dropdown, "options", new List<Dropdown.OptionData> { new Dropdown.OptionData() }, "captionText", Add<Text>(UiObj("MonitorCaption", dropdown)));
		Add<LocalizedDropdown>(dropdown, "LocalizationKeys", new[] { "monitor_main" });
		WindowMonitorSelector monitorSelector = Add<WindowMonitorSelector>(monitor);
		// The game panel's controls are the language switcher, the play-on-top toggle and the
		// monitor selector, plus a quit button below them.
		GameSettingsController gameSettings = Add<GameSettingsController>(game, "_controls", new PannelUiController[] { LanguageSwitcher, playOnTop, monitorSelector },
			"_exitGameButton", UiButton("QuitButton", game, "quit", y: -150f), "_canvasGroup", Add<CanvasGroup>(game));

		GameObject sound = UiObj("SoundPanel", go);
		// Adds a labelled volume row: a 300 by 20 slider from 0 to 100 with click-to-jump, and a
		// percent label at x 300.
		SoundSliderController Volume(string name, string key, float y)
		{
			GameObject row = UiObj(name + "Volume", sound, y: y);
			UiLabel(name + "Label", row, key, x: -200f);
			GameObject sliderObject = UiObj(name + "Slider", row, 100f);
			((RectTransform)sliderObject.transform).sizeDelta = new Vector2(300f, 20f);
			Slider slider = Add<Slider>(sliderObject, "minValue", 0f, "maxValue", 100f);
			Add<SliderClickToJump>(sliderObject);
			return Add<SoundSliderController>(row, "_slider", slider, "_percentTMP", UiLabel(name + "Percent", row, null, x: 300f));
		}
		// The rows are 60 apart: sfx at 120, music at 60 and interface at 0.
		SoundSliderController sfx = Volume("Sfx", "sfx_volume", 120f), music = Volume("Music", "music_volume", 60f), ui = Volume("Interface", "interface_volume", 0f);
		GameObject playlist = UiObj("Playlist", sound, y: -70f);
		UiLabel("PlaylistLabel", playlist, "playlist", x: -200f);
		var (playlistLeft, playlistRight, playlistName) = Switcher(playlist, "Playlist");
		PlaylistSwitcher playlistSwitcher = Add<PlaylistSwitcher>(playlist, "_leftButton", playlistLeft, "_rightButton", playlistRight, "_playlistNameTMP", playlistName);
		// The track switcher drives the same genre under its own saved index; it sits switched off beside the playlist.
		GameObject track = UiObj("Track", sound, y: -130f, active: false);
		var (trackLeft, trackRight, trackName) = Switcher(track, "Track");
		Add<TrackSwitcher>(track, "_leftButton", trackLeft, "_rightButton", trackRight, "_playlistNameTMP", trackName);
		// The sound panel starts at alpha 0. Only the playlist switcher is among its controls; the
		// inactive track row is not.
		SoundSettingsController soundSettings = Add<SoundSettingsController>(sound, "_sfx", sfx, "_music", music, "_interface", ui,
			"_canvasGroup", Add<CanvasGroup>(sound, "alpha", 0f), "_controls", new PannelUiController[] { playlistSwitcher });

		// Each tab's hidden place is 30 above its shown place, as in the info window.
		SettingsUiController controller = Add<SettingsUiController>(go, "_game", gameSettings, "_gameButton", gameTab,
			"_gameButtonHidePosition", UiMarker("GameTabHidden", go, -300f, 230f), "_gameButtonShowPosition", UiMarker("GameTabShown", go, -300f, 200f),
			"_sound", soundSettings, "_soundButton", soundTab,
			"_soundButtonHidePosition", UiMarker("SoundTabHidden", go, 300f, 230f), "_soundButtonShowPosition", UiMarker("SoundTabShown", go, 300f, 200f));
		Set(window, "_pannelUiController", controller);
		return controller;
	}

	/// <summary>The sell-or-keep panel of a finished miniature (scaled to nothing while none is ready) and the sold miniature's dust.</summary>
	static SellSaveMiniatureController BuildSellPanel()
	{
		// Centred horizontally, 300 below the canvas centre.
		GameObject panel = UiObj("SellPanel", Canvas, y: -300f);
		Button sell = UiButton("SellButton", panel, "sell", x: -100f), keep = UiButton("KeepButton", panel, "keep", x: 100f);
		foreach (Button button in new[] { sell, keep })
			Add<UIButtonColorGroup>(button.gameObject, "_button", button, "graphicsToTint", new List<Graphic> { button.GetComponent<TextMeshProUGUI>() });
		// The panel's own Image is passed as _panel; _centralPosition is a marker at the panel's
		// own origin.
		SellSaveMiniatureController controller = Add<SellSaveMiniatureController>(panel, "_panel", Add<Image>(panel),
			"_timer", UiLabel("SellTimer", panel, null, y: 50f), "_sellButton", sell, "_saveButton", keep, "_centralPosition", UiMarker("SellCenter", panel, 0f, 0f));

		// The sold miniature's place is a world object, not UI, positioned at (1.5, 0.75).
		GameObject soldPlace = Obj("SoldMiniPlace");
		soldPlace.transform.position = new Vector3(1.5f, 0.75f, 0f);
		SpriteRenderer mini = Add<SpriteRenderer>(Obj("SoldMini", soldPlace), "sprite", Blank("sold_mini"));
		mini.enabled = false;
		GameObject puff = Obj("SoldDust", soldPlace, false);
		// The dust's Animator gets a controller built in code with one clip, Dust, half a second
		// long.
		Add<Animator>(puff, "runtimeAnimatorController", new RuntimeAnimatorController { name = "Dust", animationClips = new[] { new AnimationClip { name = "Dust", length = 0.5f } } });
		// SpriteDropAndSquash sits on the sold place with _playOnStart false;
		// SellMiniatureDistController on the panel receives it.
		Add<SellMiniatureDistController>(panel, "_spriteDropAndSquash", Add<SpriteDropAndSquash>(soldPlace, "_playOnStart", false, "_spriteRanderer", mini, "_dustGameObject", puff));
		return controller;
	}

	/// <summary>Over the rooms: the money and creativity counters (digit sprites), the mood indicator with its tooltip, the freshness meter.</summary>
	static void BuildHud(out FreshUiMeter freshMeter)
	{
		GameObject hud = Obj("Hud");
		// Ten digit sprites in order, so index d holds the sprite for digit d.
		DigitsProvider digits = Add<DigitsProvider>(hud, "_digits", Enumerable.Range(0, 10).Select(i => Blank("digit_" + i)).ToArray());
		// Builds a counter at height 3.6 with slots 0.3 apart, slot i at x + 0.3i. The six money
		// slots run from -5.5 to -4.0, and the three creativity slots from -3.3 to -2.7.
		DigitsVisual Counter(string name, float x, int slots)
		{
			GameObject go = Obj(name, hud);
			go.transform.position = new Vector3(x, 3.6f, 0f);
			List<SpriteRenderer> slotRenderers = Enumerable.Range(1, slots).Select(i =>
			{
				GameObject slot = Obj($"{name}_{i}", go);
				slot.transform.localPosition = new Vector3(i * 0.3f, 0f, 0f);
				return Add<SpriteRenderer>(slot);
			}).ToList();
			return Add<DigitsVisual>(go, "digitsProvider", digits, "digitSlots", slotRenderers);
		}
		MoneyDigits = Counter("MoneyCounter", -5.8f, 6);
		CreativityDigits = Counter("CreativityCounter", -3.6f, 3);

		GameObject mood = Obj("Mood", hud);
		mood.transform.position = new Vector3(5.5f, 3.6f, 0f);
		// One condition per MoodRanges entry, with the range as a Vector2 and the sprite key mood_
		// plus the phase name, such as mood_halfHappy.
		FreshIndicator = Add<FreshIndicator>(mood, "_current", Add<SpriteRenderer>(mood), "_next", Add<SpriteRenderer>(Obj("MoodNext", mood)),
			"_conditions", MoodRanges.Select(m => new Condition { moodPhase = m.phase, range = new Vector2(m.from, m.to), sprite = Blank("mood_" + m.phase) }).ToArray());
		// The tooltip holds two labels, lazy and burnout, whose objects MoodTooltip receives.
		GameObject tooltip = UiObj("MoodTooltip", mood);
		Add<MoodTooltip>(mood, "_freshIndicator", FreshIndicator, "_tooltip", tooltip.transform,
			"_lazy", UiLabel("MoodLazy", tooltip, "tooltip_lazy").gameObject, "_burnout", UiLabel("MoodBurnout", tooltip, "tooltip_burnout").gameObject);

		// The debug freshness meter (Debugger.SetFreshValue, which nothing calls): kept off.
		GameObject meter = UiObj("FreshMeter", Canvas, 900f, 0f, false);
		// FreshFill is a filled image, like the other bars.
		freshMeter = Add<FreshUiMeter>(meter, "_fillImage", UiImage("FreshFill", meter, "fresh_fill", filled: true));
	}

	/// <summary>The suitcase's hover zone (shown while the suitcase is), its tooltip and outline.</summary>
	static void BuildSuitcaseTooltip()
	{
		// Suitcase comes from the world and must be set before BuildUi runs.
		GameObject suitcase = Suitcase.gameObject;
		// The zone starts inactive and is moved onto the suitcase's world position; the tooltip
		// sits 1 above it.
		GameObject zone = UiObj("SuitcaseZone", suitcase, active: false);
		zone.transform.position = suitcase.transform.position;
		GameObject tooltip = UiObj("SuitcaseTooltip", zone, y: 1f);
		UiLabel("SuitcaseTooltipText", tooltip, "tooltip_suitcase");
		// The outline is an inactive child holding the suitcase_outline sprite.
		GameObject outline = Obj("SuitcaseOutline", suitcase, false);
		Add<SpriteRenderer>(outline, "sprite", Blank("suitcase_outline"));
		Add<SuitcaseTooltipActivator>(suitcase, "_hover", Add<SimpleHoverTooltip>(zone, "_tooltip", tooltip.transform), "_tooltipZone", zone, "_outline", outline);
	}

	/// <summary>The fonts a language's texts use: Latin ones keep the two display fonts, the others one font that has their script.</summary>
	static LocalizedFontSwitcher.LanguageFontPair FontPair(ELanguages language)
	{
		// Four languages get one font for all their texts; every other language gives null here.
		string single = language switch
		{
			ELanguages.Chinese => "NotoSansSC", ELanguages.Japan => "NotoSansJP", ELanguages.Thai => "NotoSansThai", ELanguages.Russian => "Roboto", _ => null,
		};
		// isSingleFont is true exactly when a font was named above. For example, Russian gets a
		// common font named Roboto, while an unlisted language keeps common null and uses only the
		// two shared fonts. Each call makes a new common font asset.
		return new LocalizedFontSwitcher.LanguageFontPair
		{
			language = language, isSingleFont = single != null, electrolize = _electrolize, impact = _impact,
			common = single == null ? null : new TMP_FontAsset { name = single },
		};
	}

	/// <summary>
	/// Every UI object is built here: Obj with its last argument true, then the anchored position;
	/// the cast to RectTransform relies on that argument.
	/// </summary>
	static GameObject UiObj(string name, GameObject parent, float x = 0f, float y = 0f, bool active = true)
	{
		GameObject go = Obj(name, parent, active, true);
		((RectTransform)go.transform).anchoredPosition = new Vector2(x, y);
		return go;
	}

	/// <summary>A place a control moves to (its anchored position).</summary>
	static RectTransform UiMarker(string name, GameObject parent, float x, float y) => (RectTransform)UiObj(name, parent, x, y).transform;

	/// <summary>
	/// A null sprite key leaves the image without a sprite; filled is used for the progress, fresh
	/// and slider bars.
	/// </summary>
	static Image UiImage(string name, GameObject parent, string sprite, float x = 0f, float y = 0f, bool filled = false)
		=> Add<Image>(UiObj(name, parent, x, y), "sprite", sprite == null ? null : Blank(sprite), "type", filled ? Image.Type.Filled : Image.Type.Simple);

	/// <summary>A TMP label: a localization key (LocalizeTextTMP) or a fixed text; titles use the display font.</summary>
	static TextMeshProUGUI UiLabel(string name, GameObject parent, string key, string text = "", bool title = false, float x = 0f, float y = 0f, bool active = true)
	{
		// With a null key the fixed text stays and no LocalizeTextTMP is added. Both the font and
		// the list follow title, so a title label always gets _impact and joins _titleTexts.
		GameObject go = UiObj(name, parent, x, y, active);
		TextMeshProUGUI label = Add<TextMeshProUGUI>(go, "text", text, "font", title ? _impact : _electrolize);
		if (key != null)
			Add<LocalizeTextTMP>(go, "_key", key);
		(title ? _titleTexts : _plainTexts).Add(label);
		return label;
	}

	/// <summary>A button with its label on the same object.</summary>
	static Button UiButton(string name, GameObject parent, string key, string text = "", float x = 0f, float y = 0f)
	{
		// The label and the Button share an object, so callers find a button's text with
		// GetComponent on the button.
		TextMeshProUGUI label = UiLabel(name, parent, key, text, x: x, y: y);
		return Add<Button>(label.gameObject);
	}
}
