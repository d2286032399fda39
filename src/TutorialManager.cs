/*
 * Walks the player through a fixed sequence of tutorial steps, each recorded as a boolean flag in
 * ObscuredPrefs. CheckTutorialStep finds the first flag that is still false and sets up that step.
 * Setting up a step means placing a pulsing pointer on a target, rewiring a button, or subscribing
 * to a balance or swipe event. Each step's handler saves its flag, hides the pointer and calls
 * CheckTutorialStep again, which moves on to the next step. The level-up step is checked outside
 * that chain, so it can be active alongside any other step and shares the first pointer with them.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using DigitalRubyShared;
using CodeStage.AntiCheat.ObscuredTypes;
using TMPro;

public class TutorialManager : MonoBehaviour {

	/// <summary>
	/// Set in Start, so it is null until Start has run.
	/// </summary>
	public static TutorialManager instance;

	[SerializeField]
	private RectTransform tapRectTransformTap;
	[SerializeField]
	private TextMeshProUGUI tapTextTap;

	[SerializeField]
	private RectTransform tapRectTransformTap2;
	[SerializeField]
	private TextMeshProUGUI tapTextTap2;

	[SerializeField]
	private RectTransform groceryStoreRectTransformHand;
	[SerializeField]
	private TextMeshProUGUI groceryStoreTextSwipe;

	/// <summary>
	/// These counters live only in memory and start at 0 with each new object, so taps or swipes
	/// made before a restart are not kept.
	/// </summary>
	private int countSwipe = 0;
	private int countTapFirstTree = 0;
	private int countTapFirstTree2 = 0;

	private void Start() {
		instance = this;
		CheckTutorialStep();
	}

	public void CheckTutorialStep() {
		// Only the first step whose flag is still false is set up here.
		if(!ObscuredPrefs.GetBool("tutorialTapTree")) {
			// If any call in this block throws, the catch runs the whole check again one second
			// later through Invoke by method name.
			try {
				SetTapToObject(UIManager.instance.GetStage(0).GetFirstTree().rectTransform, new Vector2(0, 0));
				// Cancelling first stops pulses from stacking. Resetting the scale makes each
				// pulse start at 1, grow to 1.1 over 0.4 s and return, repeating without end.
				LeanTween.cancel(tapRectTransformTap.gameObject);
				tapRectTransformTap.localScale = Vector3.one;
				LeanTween.scale(tapRectTransformTap, new Vector3(1.1f, 1.1f, 1f), 0.4f).setLoopPingPong(-1);
				// The existing listeners are replaced by one that still does the normal tree click
				// and also counts the tutorial tap.
				UIManager.instance.GetStage(0).GetFirstTree().buttonTree.onClick.RemoveAllListeners();
				UIManager.instance.GetStage(0).GetFirstTree().buttonTree.onClick.AddListener(() => {
					UIManager.instance.GetStage(0).GetFirstTree().OnClickButtonTree(true);
					EventTapFirstTree();
				});
			}
			catch(Exception e) {
				Invoke("CheckTutorialStep", 1f);
			}
		}
		else if(!ObscuredPrefs.GetBool("tutorialSwipe")) {
			groceryStoreRectTransformHand.parent.gameObject.SetActive(true);
			groceryStoreTextSwipe.text = MultipleLanguageDatabase.Instance.tutorialBasic[1].ToUpper();
			// The hand moves to the end point over 0.6 s, is snapped back to the start x on
			// completion, and this repeats forever.
			LeanTween.move(groceryStoreRectTransformHand, new Vector2(211.65f, 31.65f), 0.6f).setOnComplete(() => {
				groceryStoreRectTransformHand.anchoredPosition = new Vector2(10.35f, 31.65f);
			}).setLoopCount(-1);
			// From here on, every swipe state change reaches EventSwipe until the third right
			// swipe unsubscribes it.
			GroceryStoreManager.instance.swipe.StateUpdated += new GestureRecognizerStateUpdatedDelegate(EventSwipe);
		}
		else if(!ObscuredPrefs.GetBool("tutorialTapTree2")) {
			try {
				// The handler is removed before it is added so that repeated checks keep one
				// subscription. EventTapUpgradeStage1 then waits until the balance covers the
				// stage's next level price.
				GameManager.OnUpdateBalance -= EventTapUpgradeStage1;
				GameManager.OnUpdateBalance += EventTapUpgradeStage1;
				SetTapToObject(UIManager.instance.GetStage(0).GetFirstTree().rectTransform, new Vector2(0, 0));
				LeanTween.cancel(tapRectTransformTap.gameObject);
				tapRectTransformTap.localScale = Vector3.one;
				LeanTween.scale(tapRectTransformTap, new Vector3(1.1f, 1.1f, 1f), 0.4f).setLoopPingPong(-1);
				UIManager.instance.GetStage(0).GetFirstTree().buttonTree.onClick.RemoveAllListeners();
				UIManager.instance.GetStage(0).GetFirstTree().buttonTree.onClick.AddListener(() => {
					UIManager.instance.GetStage(0).GetFirstTree().OnClickButtonTree(true);
				});
			}
			catch(Exception e) {
				Invoke("CheckTutorialStep", 1f);
			}
		}
		else if(!ObscuredPrefs.GetBool("tutorialTapUpgradeStage1")) {
			try {
				SetTapToObject(UIManager.instance.GetStage(0).GetButtonUpgrade().transform, new Vector2(0, -45));
				LeanTween.cancel(tapRectTransformTap.gameObject);
				tapRectTransformTap.localScale = Vector3.one;
				LeanTween.scale(tapRectTransformTap, new Vector3(1.1f, 1.1f, 1f), 0.4f).setLoopPingPong(-1);
				// EventUpgradeStage1 removes this listener itself when the button is clicked.
				UIManager.instance.GetStage(0).GetButtonUpgrade().onClick.AddListener(EventUpgradeStage1);
			}
			catch(Exception e) {
				Invoke("CheckTutorialStep", 1f);
			}
		}
		else if(!ObscuredPrefs.GetBool("tutorialTapUpgradeStage1Modal")) {
			try {
				// Nothing in this branch completes the step; its flag is set only by
				// EventUpgradeStage1Modal.
				SetTapToObject2(ModalManager.instance.stageUpgradeGameObjectUpgradeContent.transform, new Vector2(0, -85));
				LeanTween.cancel(tapRectTransformTap2.gameObject);
				tapRectTransformTap2.localScale = Vector3.one;
				LeanTween.scale(tapRectTransformTap2, new Vector3(1.1f, 1.1f, 1f), 0.4f).setLoopPingPong(-1);
			}
			catch(Exception e) {
				Invoke("CheckTutorialStep", 1f);
			}
		}
		else if(!ObscuredPrefs.GetBool("tutorialTapUpgradeGroceryStore")) {
			// No pointer is shown yet; CheckBalanceForGroceryStoreUpgrade shows it once the
			// store's next level becomes affordable.
			GameManager.OnUpdateBalance += CheckBalanceForGroceryStoreUpgrade;
		}
		else if(!ObscuredPrefs.GetBool("tutorialTapUpgradeGroceryStoreModal")) {
			try {
				SetTapToObject2(ModalManager.instance.levelUpgradeButtonPrice.transform, new Vector2(0, -50));
				LeanTween.cancel(tapRectTransformTap2.gameObject);
				tapRectTransformTap2.localScale = Vector3.one;
				LeanTween.scale(tapRectTransformTap2, new Vector3(1.1f, 1.1f, 1f), 0.4f).setLoopPingPong(-1);
			}
			catch(Exception e) {
				Invoke("CheckTutorialStep", 1f);
			}
		}
		// This is checked apart from the else-if chain, so this step can wait alongside any
		// earlier step.
		if(!ObscuredPrefs.GetBool("tutorialTapLevelUp")) {
			// CheckTutorialStep runs again after each finished step, so the handler is removed before
			// it is added, to keep one subscription.
			GameManager.OnUpdateBalance -= CheckLevelUp;
			GameManager.OnUpdateBalance += CheckLevelUp;
		}
	}

	public void SetTapToObject(Transform parent, Vector2 position) {
		// The container is reparented under the target so it follows the target. The offset is in
		// the target's local space, so (0, -45) sits 45 units below the target's pivot.
		tapRectTransformTap.parent.SetParent(parent);
		tapRectTransformTap.parent.transform.localPosition = position;
		tapRectTransformTap.parent.gameObject.SetActive(true);
		// Entry 0 of tutorialBasic is the tap label, and entry 1 is the swipe label.
		tapTextTap.text = MultipleLanguageDatabase.Instance.tutorialBasic[0].ToUpper();
	}

	public void SetTapToObject2(Transform parent, Vector2 position) {
		tapRectTransformTap2.parent.SetParent(parent);
		tapRectTransformTap2.parent.transform.localPosition = position;
		tapRectTransformTap2.parent.gameObject.SetActive(true);
		tapTextTap2.text = MultipleLanguageDatabase.Instance.tutorialBasic[0].ToUpper();
	}

	public void EventTapFirstTree() {
		// With the counter starting at 0, the first two taps only count. The third tap saves the
		// flag, restores a plain tree listener and moves on.
		if(countTapFirstTree < 2) {
			countTapFirstTree++;
		}
		else {
			ObscuredPrefs.SetBool("tutorialTapTree", true);
			ObscuredPrefs.Save();
			tapRectTransformTap.parent.gameObject.SetActive(false);
			UIManager.instance.GetStage(0).GetFirstTree().buttonTree.onClick.RemoveAllListeners();
			UIManager.instance.GetStage(0).GetFirstTree().buttonTree.onClick.AddListener(() => {
				UIManager.instance.GetStage(0).GetFirstTree().OnClickButtonTree(true);
			});
			CheckTutorialStep();
		}
	}

	public void EventTapUpgradeStage1() {
		// This runs on every balance update and does nothing until the balance reaches the stage's
		// next level price.
		if(UIManager.instance.GetStage(0).GetPriceNextLevel() > GameManager.instance.Balance) {
			return;
		}
		// It marks the second tree step done, then unsubscribes so this setup runs once. It then
		// points straight at the upgrade button, setting up what the next step would otherwise set
		// up.
		EventTapFirstTree2();
		GameManager.OnUpdateBalance -= EventTapUpgradeStage1;
		SetTapToObject(UIManager.instance.GetStage(0).GetButtonUpgrade().transform, new Vector2(0, -45));
		LeanTween.cancel(tapRectTransformTap.gameObject);
		tapRectTransformTap.localScale = Vector3.one;
		LeanTween.scale(tapRectTransformTap, new Vector3(1.1f, 1.1f, 1f), 0.4f).setLoopPingPong(-1);
		UIManager.instance.GetStage(0).GetButtonUpgrade().onClick.AddListener(EventUpgradeStage1);
	}

	public void EventTapFirstTree2() {
		try {
			// The same price check is repeated, so the flag is saved only when the upgrade is
			// affordable. If anything throws, the flag stays unset.
			if(UIManager.instance.GetStage(0).GetPriceNextLevel() > GameManager.instance.Balance) {
				return;
			}
			ObscuredPrefs.SetBool("tutorialTapTree2", true);
			ObscuredPrefs.Save();
			tapRectTransformTap.parent.gameObject.SetActive(false);
			UIManager.instance.GetStage(0).GetFirstTree().buttonTree.onClick.RemoveAllListeners();
			UIManager.instance.GetStage(0).GetFirstTree().buttonTree.onClick.AddListener(() => {
				UIManager.instance.GetStage(0).GetFirstTree().OnClickButtonTree(true);
			});
		}
		catch(Exception e) {
			return;
		}
	}

	public void EventSwipe(GestureRecognizer gesture) {
		// Only a swipe that has ended and whose end direction is right counts; every other state
		// change returns here.
		if(!(gesture as SwipeGestureRecognizer).State.Equals(GestureRecognizerState.Ended) || !(gesture as SwipeGestureRecognizer).EndDirection.Equals(SwipeGestureRecognizerDirection.Right)) {
			return;
		}
		// As with the tree taps, the third qualifying swipe completes the step.
		if(countSwipe < 2) {
			countSwipe++;
		}
		else {
			groceryStoreRectTransformHand.parent.gameObject.SetActive(false);
			ObscuredPrefs.SetBool("tutorialSwipe", true);
			ObscuredPrefs.Save();
			CheckTutorialStep();
			GroceryStoreManager.instance.swipe.StateUpdated -= new GestureRecognizerStateUpdatedDelegate(EventSwipe);
		}
	}

	public void EventUpgradeStage1() {
		// The handler removes itself first, so later upgrade clicks no longer reach the tutorial.
		UIManager.instance.GetStage(0).GetButtonUpgrade().onClick.RemoveListener(EventUpgradeStage1);
		ObscuredPrefs.SetBool("tutorialTapUpgradeStage1", true);
		ObscuredPrefs.Save();
		tapRectTransformTap.parent.gameObject.SetActive(false);
		CheckTutorialStep();
	}

	public void EventUpgradeStage1Modal() {
		// This saves the flag that CheckTutorialStep tests just before the grocery store step, so
		// the next check moves on to that step.
		ObscuredPrefs.SetBool("tutorialTapUpgradeStage1Modal", true);
		ObscuredPrefs.Save();
		tapRectTransformTap2.parent.gameObject.SetActive(false);
		CheckTutorialStep();
	}

	public void EventUpgradeGroceryStore() {
		// The handler unsubscribes and clears every listener on the store button before SetButton
		// runs, which removes the tutorial listener added by CheckBalanceForGroceryStoreUpgrade.
		GameManager.OnUpdateBalance -= CheckBalanceForGroceryStoreUpgrade;
		GroceryStoreManager.instance.buttonUpgrade.onClick.RemoveAllListeners();
		GroceryStoreManager.instance.SetButton();
		ObscuredPrefs.SetBool("tutorialTapUpgradeGroceryStore", true);
		ObscuredPrefs.Save();
		tapRectTransformTap.parent.gameObject.SetActive(false);
		CheckTutorialStep();
	}

	public void EventUpgradeGroceryStoreModal() {
		// Saving this flag ends the chain, so the next check only looks at the level-up step.
		ObscuredPrefs.SetBool("tutorialTapUpgradeGroceryStoreModal", true);
		ObscuredPrefs.Save();
		tapRectTransformTap2.parent.gameObject.SetActive(false);
		CheckTutorialStep();
	}

	public void EventLevelUp() {
		// The same unsubscribe-then-clear order as the grocery store handler, here for the
		// level-up button and CheckLevelUp.
		GameManager.OnUpdateBalance -= CheckLevelUp;
		UIManager.instance.buttonLevelUp.onClick.RemoveAllListeners();
		UIManager.instance.SetButtonLevelUp();
		ObscuredPrefs.SetBool("tutorialTapLevelUp", true);
		ObscuredPrefs.Save();
		tapRectTransformTap.parent.gameObject.SetActive(false);
		CheckTutorialStep();
	}

	/// <summary>
	/// Runs on every balance update while subscribed; each affordable update keeps one listener on
	/// the button and restarts the pulse.
	/// </summary>
	private void CheckBalanceForGroceryStoreUpgrade() {
		if(GroceryStoreManager.instance.GetCostNextLevel() > GameManager.instance.Balance) {
			return;
		}
		SetTapToObject(GroceryStoreManager.instance.buttonUpgrade.transform, new Vector2(0, -50));
		GroceryStoreManager.instance.buttonUpgrade.onClick.RemoveListener(EventUpgradeGroceryStore);
		GroceryStoreManager.instance.buttonUpgrade.onClick.AddListener(EventUpgradeGroceryStore);
		LeanTween.cancel(tapRectTransformTap.gameObject);
		tapRectTransformTap.localScale = Vector3.one;
		LeanTween.scale(tapRectTransformTap, new Vector3(1.1f, 1.1f, 1f), 0.4f).setLoopPingPong(-1);
	}

	private void CheckLevelUp() {
		// Returns while the player's value is below GameManager's threshold; an equal or higher
		// value shows the pointer.
		if(PlayerDataManager.instance.balanceToLevelUp < GameManager.instance.balanceToLevelUp) {
			return;
		}
		// This moves the same pointer the chained steps use, so whichever step calls
		// SetTapToObject last decides where the pointer appears.
		SetTapToObject(UIManager.instance.buttonLevelUp.transform, new Vector2(0, -50));
		UIManager.instance.buttonLevelUp.onClick.RemoveListener(EventLevelUp);
		UIManager.instance.buttonLevelUp.onClick.AddListener(EventLevelUp);
		LeanTween.cancel(tapRectTransformTap.gameObject);
		tapRectTransformTap.localScale = Vector3.one;
		LeanTween.scale(tapRectTransformTap, new Vector3(1.1f, 1.1f, 1f), 0.4f).setLoopPingPong(-1);
	}
}
