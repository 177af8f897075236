/*
 * Drives the main menu as a state machine keyed by strings. "Start" shows the title, and confirm
 * slides in the map panel ("ChooseMap"). Submitting a map slides in the car panel ("ChooseCar") or
 * a purchase page ("BuyPage"), and submitting cars loads the "GameLoader" scene. Update handles
 * confirm, Escape and Back, while OnSubmit, called from UI controls, handles selection. Each panel
 * move is a DOTween tween kept alive so it can later be played backwards; isAcceptInput is cleared
 * while a move runs and set again in its completion callback. Players joining and leaving through
 * FensanexController show or hide per-player slots.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Rewired;
using Rewired.Utils;
using Fensanex.ThirdSDKOrientedMiddleware;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class MenuScene : MonoBehaviourEx
{
	public RectTransform chooseMapTitle;

	public ChooseMapPanel chooseMapPanel;

	public RectTransform chooseCarTitle;

	public ChooseCarPanel chooseCarPanel;

	public RectTransform buyPageTitle;

	public BuyPage buyPage;

	public Image readyToExitImage;

	public Image pressToStartImage;

	public List<Sprite> carFlags;

	public bool isPurchased;

	public Player player1PInput;

	/// <summary>
	/// Auto-kill is off on these so Back can replay them in reverse; each is killed before a new
	/// tween is built for the same panel.
	/// </summary>
	private Tween chooseMapTitleTween;

	private Tween chooseMapPanelTween;

	private Tween chooseCarTitleTween;

	private Tween chooseCarPanelTween;

	private Tween buyPageTitleTween;

	private Tween buyPageTween;

	/// <summary>
	/// Holds "Start", "ChooseMap", "ChooseCar" or "BuyPage"; every input branch compares against
	/// these exact strings.
	/// </summary>
	private string State;

	private GameObject chooseMapFocusedGO;

	private GameObject chooseCarFocusedGO;

	/// <summary>
	/// Sibling index of the chosen map button, -1 until a map is submitted; 0 to 3 pick the scene
	/// to load.
	/// </summary>
	private int selectedMapIndex = -1;

	private GameState gameState;

	/// <summary>
	/// The state the buy page returns to when backed out; only "ChooseMap" and "ChooseCar" are
	/// restored.
	/// </summary>
	private string stateBeforeBuy;

	/// <summary>
	/// False while a panel transition runs; Update and OnSubmit ignore input until a tween's
	/// completion callback sets it again.
	/// </summary>
	public bool isAcceptInput;

	/// <summary>
	/// Arms the double-Escape quit for two seconds.
	/// </summary>
	private bool readyToExit;

	private List<PayParams> payParams;

	/// <summary>
	/// Hands each newly connected joystick to the menu player and removes it from any other player,
	/// as Start does for joysticks already present.
	/// </summary>
	private void OnControllerConnected(ControllerStatusChangedEventArgs args)
	{
		if (args.controllerType == ControllerType.Joystick)
		{
			Joystick joystick = ReInput.controllers.GetJoystick(args.controllerId);
			player1PInput.controllers.AddController(joystick, removeFromOtherPlayers: true);
		}
	}

	private void Start()
	{
		// Product list passed to Pay; lookups by productId use First, which throws if no entry
		// matches.
		payParams = new List<PayParams>
		{
			new PayParams
			{
				productId = "DODGEM_MAP_ISLAND",
				productName = "Island Cliff",
				price = 0.99f,
				quantity = 1
			},
			new PayParams
			{
				productId = "DODGEM_MAP_ICELAND",
				productName = "Frigid Icedland",
				price = 1.99f,
				quantity = 1
			},
			new PayParams
			{
				productId = "DODGEM_MAP_SCIFI",
				productName = "Military Base",
				price = 1.99f,
				quantity = 1
			},
			new PayParams
			{
				productId = "DODGEM_CARS",
				productName = "Advanced Cars",
				price = 2.99f,
				quantity = 1
			},
			new PayParams
			{
				productId = "DODGEM_ALL",
				productName = "Promotion Package",
				price = 6.99f,
				quantity = 1
			}
		};
		gameState = GameApp.GetInstance().GetGameState();
		chooseCarPanel.gameObject.SetActive(value: false);
		// Rewired player id 1 receives every joystick, so any pad drives the menu.
		player1PInput = ReInput.players.GetPlayer(1);
		ReInput.ControllerConnectedEvent += OnControllerConnected;
		if (ReInput.controllers.joystickCount > 0)
		{
			foreach (Joystick joystick in ReInput.controllers.Joysticks)
			{
				player1PInput.controllers.AddController(joystick, removeFromOtherPlayers: true);
			}
		}
		if (FensanexController.instance != null)
		{
			FensanexController.instance.isOpening = true;
			FensanexController.playerProfiles.ForEach(delegate(FensanexController.AuthProfile playerInfo)
			{
				RegisteredCar(playerInfo);
			});
			// Clearing first leaves each event with only this menu's handler, however many times
			// the menu is loaded.
			FensanexController.instance.onPlayerJoin.RemoveAllListeners();
			FensanexController.instance.onPlayerJoin.AddListener(delegate(FensanexController.AuthProfile playerInfo)
			{
				SoundEffector.Play(Resources.Load<AudioClip>("Audios/SoundEffects/StarGet"));
				RegisteredCar(playerInfo);
			});
			FensanexController.instance.onPlayerLeave.RemoveAllListeners();
			FensanexController.instance.onPlayerLeave.AddListener(delegate(int index)
			{
				UnRegisteredCar(index);
				FensanexController.instance.ResetRTVPlayer();
			});
			FensanexController.instance.ResetRTVPlayer();
			FensanexController.instance.UpdateRTVPlayer(1, new Params<string>("Menu"));
		}
		isAcceptInput = true;
		// readyToExit starts false, so the exit prompt begins hidden.
		readyToExitImage.enabled = readyToExit;
	}

	private void OnEnable()
	{
		TSOM.Instance.Analyze("onPageStart", new AnalyzeParams<string>("首页"));
		// OnEnable runs before Start, so the state is "Start" before the first Update.
		State = "Start";
	}

	private void OnDestroy()
	{
		// The controller outlives the menu, so the listeners the menu added go with it.
		if (FensanexController.instance != null)
		{
			FensanexController.instance.onPlayerJoin.RemoveAllListeners();
			FensanexController.instance.onPlayerLeave.RemoveAllListeners();
		}
	}

	private void Update()
	{
		if (!isAcceptInput)
		{
			return;
		}
		if (State == "Start")
		{
			// The first Escape arms quitting and swaps the prompts; a second within two seconds
			// quits, otherwise ResetReadyToExit restores the prompts.
			if (Input.GetKeyUp(KeyCode.Escape))
			{
				if (readyToExit)
				{
					Application.Quit();
				}
				else
				{
					readyToExit = true;
					readyToExitImage.enabled = true;
					pressToStartImage.enabled = false;
					Invoke("ResetReadyToExit", 2f);
				}
				return;
			}
			else if (player1PInput.GetButtonDown("Confrim") || Input.GetMouseButtonDown(0))
			{
				// Killing the earlier tweens keeps two tweens from fighting over one RectTransform
				// when confirm is pressed again.
				if (chooseMapTitleTween != null)
				{
					chooseMapTitleTween.Kill();
				}
				if (chooseMapPanelTween != null)
				{
					chooseMapPanelTween.Kill();
				}
				// Slides the title to y -64.5 and the panel to the origin over 0.2 s; State only
				// becomes "ChooseMap" on completion, so confirm can restart the slide until then.
				chooseMapTitleTween = chooseMapTitle.DOAnchorPos(new Vector2(0f, -64.5f), 0.2f).SetAutoKill(false);
				chooseMapPanelTween = chooseMapPanel.GetComponent<RectTransform>().DOAnchorPos(Vector2.zero, 0.2f).SetAutoKill(false)
					.OnComplete(delegate
					{
						TSOM.Instance.Analyze("onPageEnd", new AnalyzeParams<string>("首页"));
						State = "ChooseMap";
						if (chooseMapFocusedGO)
						{
							EventSystem.current.SetSelectedGameObject(chooseMapFocusedGO);
						}
					});
			}
		}
		// Back is read on release; in "Start" no branch matches, so it does nothing.
		if (!player1PInput.GetButtonUp("Back"))
		{
			return;
		}
		if (State == "ChooseMap")
		{
			chooseMapTitleTween.PlayBackwards();
			chooseMapPanelTween.PlayBackwards();
			State = "Start";
			TSOM.Instance.Analyze("onPageStart", new AnalyzeParams<string>("首页"));
		}
		else if (State == "ChooseCar")
		{
			// The car panel slides out over 0.2 s while the map tweens, delayed by 0.2 s, slide
			// back in after it; input stays off until the map panel lands.
			isAcceptInput = false;
			chooseCarTitleTween.PlayBackwards();
			chooseCarPanelTween.PlayBackwards();
			chooseMapPanel.gameObject.SetActive(value: true);
			chooseMapTitleTween.Kill();
			chooseMapPanelTween.Kill();
			chooseMapTitleTween = chooseMapTitle.DOAnchorPos(new Vector2(0f, -64.5f), 0.2f).SetDelay(0.2f).SetAutoKill(false);
			chooseMapPanelTween = chooseMapPanel.GetComponent<RectTransform>().DOAnchorPos(Vector2.zero, 0.2f).SetDelay(0.2f)
				.SetAutoKill(false)
				.OnComplete(delegate
				{
					chooseCarPanel.gameObject.SetActive(value: false);
					State = "ChooseMap";
					if (chooseMapFocusedGO)
					{
						EventSystem.current.SetSelectedGameObject(chooseMapFocusedGO);
					}
					isAcceptInput = true;
				});
		}
		else if (State == "BuyPage")
		{
			BackAtBuyPage();
		}
	}

	/// <summary>
	/// Shows the home slot whose playerIndex equals the profile index; First throws if no slot has
	/// it.
	/// </summary>
	public void RegisteredCar(FensanexController.AuthProfile authProfile)
	{
		// The home slots are made inactive, so inactive children are searched too.
		PlayerItemInHome playerItem = GetComponentsInChildren<PlayerItemInHome>(true).First((PlayerItemInHome x) => x.playerIndex == authProfile.index);
		playerItem.gameObject.SetActive(value: true);
		playerItem.username.text = authProfile.username;
		// Profile indexes start at 1, so index 1 takes carFlags[0].
		playerItem.flag.sprite = carFlags[authProfile.index - 1];
		if (!string.IsNullOrEmpty(authProfile.avatarUrl))
		{
			StartCoroutine(SetHttpImage(playerItem.avatar, authProfile.avatarUrl));
		}
	}

	public void UnRegisteredCar(int i)
	{
		PlayerItemInHome playerItem = GetComponentsInChildren<PlayerItemInHome>(true).First((PlayerItemInHome x) => x.playerIndex == i);
		playerItem.gameObject.SetActive(value: false);
	}

	/// <summary>
	/// Waits for the download, then builds a sprite spanning the whole texture with a centred
	/// pivot.
	/// </summary>
	private IEnumerator SetHttpImage(Image image, string url)
	{
		using WWW www = new WWW(url);
		yield return www;
		Texture2D texture = www.texture;
		image.sprite = Sprite.Create(texture, new Rect(0f, 0f, texture.width, texture.height), new Vector2(0.5f, 0.5f));
	}

	/// <summary>
	/// The control argument is read only on the buy page, where its name picks the product.
	/// </summary>
	public void OnSubmit(UIBehaviour control)
	{
		if (!isAcceptInput)
		{
			return;
		}
		if (State == "ChooseMap")
		{
			chooseMapFocusedGO = EventSystem.current.currentSelectedGameObject;
			// Map buttons are picked by their order among siblings, so the first button is index
			// 0, which loads "Park".
			selectedMapIndex = chooseMapFocusedGO.transform.GetSiblingIndex();
			isAcceptInput = false;
			// Available maps lead to car selection; otherwise a buyer who never paid and lacks the
			// outright purchase sees the buy page, and anyone else goes straight to Pay.
			if (gameState.mapList[selectedMapIndex] == ShopItemState.Avaliable)
			{
				chooseMapTitleTween.PlayBackwards();
				chooseMapPanelTween.PlayBackwards();
				chooseCarPanel.gameObject.SetActive(value: true);
				chooseCarTitleTween.Kill();
				chooseCarPanelTween.Kill();
				chooseCarTitleTween = chooseCarTitle.DOAnchorPos(new Vector2(0f, -64.5f), 0.2f).SetDelay(0.2f).SetAutoKill(false);
				chooseCarPanelTween = chooseCarPanel.GetComponent<RectTransform>().DOAnchorPos(Vector2.zero, 0.2f).SetDelay(0.2f)
					.SetAutoKill(false)
					.OnComplete(delegate
					{
						chooseMapPanel.gameObject.SetActive(value: false);
						isAcceptInput = true;
						State = "ChooseCar";
					});
			}
			else if (gameState.neverPaid && !gameState.outrightPurchase)
			{
				buyPage.itemType = "MAP";
				// The button name names the map: a button named "Island" gives buyItem "ISLAND"
				// and product "DODGEM_MAP_ISLAND".
				buyPage.buyItem = chooseMapFocusedGO.name.ToUpperInvariant();
				buyPage.gameObject.SetActive(value: true);
				buyPageTitleTween.Kill();
				buyPageTween.Kill();
				buyPageTitleTween = buyPageTitle.DOAnchorPos(new Vector2(0f, -64.5f), 0.2f).SetDelay(0.2f).SetAutoKill(false);
				buyPageTween = buyPage.GetComponent<RectTransform>().DOAnchorPos(Vector2.zero, 0.2f).SetDelay(0.2f)
					.SetAutoKill(false)
					.OnComplete(delegate
					{
						chooseMapPanel.gameObject.SetActive(value: false);
						isAcceptInput = true;
						// Saved in the callback while State still holds "ChooseMap", so Back
						// returns to the map panel.
						stateBeforeBuy = State;
						State = "BuyPage";
					});
			}
			else
			{
				TSOM.Instance.Pay(payParams.First((PayParams x) => x.productId == "DODGEM_MAP_" + chooseMapFocusedGO.name.ToUpperInvariant()));
				// Input reopens right after the Pay call, with State left as "ChooseMap".
				isAcceptInput = true;
			}
		}
		else if (State == "ChooseCar")
		{
			if (selectedMapIndex == -1)
			{
				Debug.LogError("selectedMapIndex");
				Application.Quit();
			}
			chooseCarFocusedGO = EventSystem.current.currentSelectedGameObject;
			// Car indexes above 7 are gated on carList being None, checked for either player's
			// choice.
			if (ChooseCarPanel.index1P > 7 || ChooseCarPanel.index2P > 7)
			{
				if (gameState.carList == ShopItemState.None)
				{
					if (gameState.neverPaid && !gameState.outrightPurchase)
					{
						buyPage.itemType = "CARS";
						buyPage.buyItem = "CARS";
						buyPage.gameObject.SetActive(value: true);
						buyPageTitleTween.Kill();
						buyPageTween.Kill();
						buyPageTitleTween = buyPageTitle.DOAnchorPos(new Vector2(0f, -64.5f), 0.2f).SetDelay(0.2f).SetAutoKill(false);
						buyPageTween = buyPage.GetComponent<RectTransform>().DOAnchorPos(Vector2.zero, 0.2f).SetDelay(0.2f)
							.SetAutoKill(false)
							.OnComplete(delegate
							{
								chooseCarPanel.gameObject.SetActive(value: false);
								isAcceptInput = true;
								stateBeforeBuy = State;
								State = "BuyPage";
							});
					}
					else
					{
						TSOM.Instance.Pay(payParams.First((PayParams x) => x.productId == "DODGEM_CARS"));
						isAcceptInput = true;
					}
					// Returning here keeps the gated car from being used.
					return;
				}
			}
			isAcceptInput = false;
			GameFlowManager.appearance1P = chooseCarPanel.carItems[ChooseCarPanel.index1P].Prefab.GetComponent<Car>().appearance;
			// index2P of -1 means no second player, who then gets a default appearance.
			if (ChooseCarPanel.index2P != -1)
			{
				GameFlowManager.appearance2P = chooseCarPanel.carItems[ChooseCarPanel.index2P].Prefab.GetComponent<Car>().appearance;
			}
			else
			{
				GameFlowManager.appearance2P = default(CarAppearances);
			}
			// Index 0 gives "Park", 1 "Island", 2 "Iceland", 3 "Sci-Fi"; any other value leaves
			// GameLoader.nextScene as it was.
			if (selectedMapIndex == 0)
			{
				GameLoader.nextScene = "Park";
			}
			else if (selectedMapIndex == 1)
			{
				GameLoader.nextScene = "Island";
			}
			else if (selectedMapIndex == 2)
			{
				GameLoader.nextScene = "Iceland";
			}
			else if (selectedMapIndex == 3)
			{
				GameLoader.nextScene = "Sci-Fi";
			}
			// Logs the car whose UI object shares the focused object's name.
			for (int i = 0; i < chooseCarPanel.carItems.Length; i++)
			{
				if (chooseCarPanel.carItems[i].uiObject.name == chooseCarFocusedGO.name)
				{
					TSOM.Instance.Analyze("onEvent", new AnalyzeParams<string, string>("使用车辆", chooseCarPanel.carItems[i].Prefab.GetComponent<Car>().carID));
				}
			}
			// The appearances and nextScene are left in static fields before switching to the
			// "GameLoader" scene.
			SceneManager.LoadScene("GameLoader");
		}
		else
		{
			if (!(State == "BuyPage"))
			{
				return;
			}
			// Buttons named "All", "Map" and "Cars" pick their products; "Map" reuses the buyItem
			// set when the page opened.
			if (control.name == "All")
			{
				TSOM.Instance.Pay(payParams.First((PayParams x) => x.productId == "DODGEM_ALL"));
			}
			else if (control.name == "Map")
			{
				TSOM.Instance.Pay(payParams.First((PayParams x) => x.productId == "DODGEM_MAP_" + buyPage.buyItem.ToUpperInvariant()));
			}
			else if (control.name == "Cars")
			{
				TSOM.Instance.Pay(payParams.First((PayParams x) => x.productId == "DODGEM_CARS"));
			}
		}
	}

	/// <summary>
	/// Slides the buy page out, deactivates it after 0.2 s (the tween's length), and at once
	/// restores the earlier panel and its selection; State stays "BuyPage" if stateBeforeBuy is
	/// neither panel.
	/// </summary>
	public void BackAtBuyPage()
	{
		if (State == "BuyPage")
		{
			buyPageTitleTween.PlayBackwards();
			buyPageTween.PlayBackwards();
			Invoke(delegate
			{
				buyPage.gameObject.SetActive(value: false);
			}, 0.2f);
			if (stateBeforeBuy == "ChooseMap")
			{
				chooseMapPanel.gameObject.SetActive(value: true);
				if (chooseMapFocusedGO)
				{
					EventSystem.current.SetSelectedGameObject(chooseMapFocusedGO);
				}
				State = stateBeforeBuy;
			}
			else if (stateBeforeBuy == "ChooseCar")
			{
				chooseCarPanel.gameObject.SetActive(value: true);
				if (chooseCarFocusedGO)
				{
					EventSystem.current.SetSelectedGameObject(chooseCarFocusedGO);
				}
				State = stateBeforeBuy;
			}
		}
	}

	/// <summary>
	/// Runs through Invoke two seconds after the first Escape.
	/// </summary>
	private void ResetReadyToExit()
	{
		readyToExit = false;
		readyToExitImage.enabled = false;
		pressToStartImage.enabled = true;
	}
}
