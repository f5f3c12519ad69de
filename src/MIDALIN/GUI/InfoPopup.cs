using UnityEngine;
using UnityEngine.UI;

using System.Collections.Generic;
using System.Collections;

namespace MIDALIN.GUI {
	/// <summary>
	/// The display box external to the text window that shows some stat alterations or other related information. 
	/// </summary>
	public class InfoPopup : MonoBehaviour {
		/// <summary>
		/// The popup can display many different types of information. 
		/// Images for these information should be in the same order as this enum.
		/// </summary>
		public enum PopupType {
			/// <summary>
			/// Values are indexes into InfoSprites, so the sprite order must match this enum.
			/// </summary>
			BRANCHING = 0,
			GOLD = 1,
			POW = 2,
			WIT = 3,
			CUN = 4,
			SPE_LO = 5,
			SPE_ME = 6,
			SPE_HI = 7,
			HEAL = 8,
			DMG_TRA = 9,
			DMG_FIG = 10,
			DMG_MAG = 11,
			RNG = 12
		}

		/// <summary>
		/// Tuple-like-struct holding information regarding the popup that will be appearing onscreen.
		/// </summary>
		/// <param name="Type">The appearing icon,<see cref="PopupType"/> for supported types.</param>
		/// <param name="Message">Additional annotation next to the icon.</param>
		/// <param name="Positive">Whether the symbol has a positive significance.</param>
		protected struct Info {
			public PopupType Type;
			public string Message;
			public bool? Positive;
		}

		private Vector3 startPos;
		private Queue<Info> infoQueue = new Queue<Info>();

		/// <summary>
		/// A map for the supported icons.
		/// </summary>
		public Sprite[] InfoSprites;
		/// <summary>
		/// The name of the animator state representing the idle state.
		/// </summary>
		public string BaseStateName = "Base";
		/// <summary>
		/// The name of the animator trigger responsible the slide-up animation.
		/// </summary>
		public string TriggerName = "do";
		/// <summary>
		/// The name of the animator trigger responsible for returning from a slide-up, rendering the display invisible.
		/// </summary>
		public string TerminationTriggerName = "reset";

		public Image PanelImage;
		public Text Message;
		[Header("Animator")]
		public Animator PanelAnimator;

		private Color cWhite = new Color(1f, 1f, 1f, 1f);
		private Color cRed = new Color(1f, 0f, 0f, 1f);
		private Color cGreen = new Color(0f, 1f, 0f, 1f);

		/// <summary>
		/// This flag is static, so all instances share it and only one display loop runs at a time.
		/// </summary>
		private static bool looping = false;

		void Start() {
			startPos = gameObject.transform.position;
		}

		/// <summary>
		/// Triggers the animator and displays a popup sprite with optional colored text for .
		/// </summary>
		/// <param name="message">An optional text to be attached to the display.</param>
		/// <param name="positive">Whether the displayed factor is positive. Specify for red/green color. Disabled by default.</param>
		public void ShowPanel(PopupType type, string message = "", bool? positive = null) {
			// Requests made while the animator is inactive are dropped, not queued.
			if(!PanelAnimator.gameObject.activeInHierarchy) {
				return;
			}

			infoQueue.Enqueue(new Info { Type = type, Message = message, Positive = positive });
			if(!looping) {
				looping = true;
				StartCoroutine(DoShowPanel());
			}
		}

		/// <summary>
		/// Display the popups from the queue while updating the popup state.
		/// </summary>
		private IEnumerator DoShowPanel() {
			while(infoQueue.Count > 0) {
				if(!PanelAnimator.IsInTransition(0)) {
					// A new popup starts only when the animator is idle in the base state and not
					// in a transition.
					if(PanelAnimator.GetCurrentAnimatorStateInfo(0).IsName(BaseStateName)) {
						Info currentInfo = infoQueue.Dequeue();
						// A BRANCHING popup is skipped when more than one other popup is still
						// waiting.
						if(infoQueue.Count > 1 && currentInfo.Type == PopupType.BRANCHING) {
							continue;
						}
						PanelImage.sprite = InfoSprites[(int)currentInfo.Type];
						Message.text = currentInfo.Message;
						if(currentInfo.Positive == null) {
							Message.color = cWhite;
						}
						else if(currentInfo.Positive == true) {
							Message.color = cGreen;
						}
						else {
							Message.color = cRed;
						}
						PanelAnimator.SetTrigger(TriggerName);
						// Waiting one frame lets the trigger take effect before the next state's
						// length is read.
						yield return new WaitForEndOfFrame();
						// The sound plays a quarter of the way through the animation, and the rest
						// of the wait follows.
						yield return new WaitForSeconds(PanelAnimator.GetNextAnimatorStateInfo(0).length / 4);
						AudioClipManager.Play(SoundSource.SFX, "popup", false);
						if(!GameManager.DoingSpecial && GameManager.TutorialMgr.SubmitTutorialStage(TutorialManager.Stage.Popup)) {
							StartCoroutine(PauseForTutorial());
						}
						yield return new WaitForSeconds(PanelAnimator.GetNextAnimatorStateInfo(0).length * 3 / 4);
						continue;
					}
				}
				yield return new WaitForEndOfFrame();
			}
			looping = false;
		}

		/// <summary>
		/// Called when the player exits the <see cref="Scene"/> that typically holds this element.
		/// </summary>
		public void Terminate() {
			// Stopping the coroutines skips their own resets of looping and of a tutorial pause, so
			// the flag and the animator speed are restored here.
			StopAllCoroutines();
			looping = false;
			PanelAnimator.speed = 1;
			infoQueue.Clear();
			PanelAnimator.SetTrigger(TerminationTriggerName);
			gameObject.transform.position = startPos;
		}

		/// <summary>
		/// Puts a halt to the element if the tutorial manager is paused due to a step awaiting completion.
		/// </summary>
		private IEnumerator PauseForTutorial() {
			// Speed 0 freezes the popup until the tutorial stage is completed, polled every
			// quarter second.
			PanelAnimator.speed = 0;
			while(!GameManager.TutorialMgr.StageCompleted(TutorialManager.Stage.Popup)) {
				yield return new WaitForSeconds(0.25f);
			}
			PanelAnimator.speed = 1;
			yield break;
		}
	}
}
