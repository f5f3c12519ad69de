/*
 * Runs the tutorial as a queue of stages, each a Tutorial whose index in Tutorials is the stage's
 * integer value. Requests go through SubmitTutorialStage, which queues a stage. Only one stage is
 * shown at a time; each dismissal steps through its panels, and when the last panel is gone the
 * next queued stage appears. Finished stages are kept in a set, which is what Serialize saves.
 * Once every stage is in that set the whole tutorial counts as done, and all queries answer as if
 * each stage were finished.
 */
using MIDALIN.Backend;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace MIDALIN.GUI
{
    public class TutorialManager : MonoBehaviour
    {
        public enum Stage
        {
            /// <summary>
            /// None is -1, so the real stages run from CharCre = 0 to Popup = 8 and index Tutorials
            /// directly.
            /// </summary>
            None = -1,
            CharCre,
            Shop,
            Retirement,
            Questboard,
            QuestInfo,
            Fight,
            CommSkill,
            Unlock,
            Popup
        }
        private const int NONE = -1;

        public GameObject Header;
        public Tutorial[] Tutorials;
        private Queue<Stage> stages = new Queue<Stage>();
        /// <summary>
        /// Always holds None, so its count only matches stagesCount when all nine real stages are
        /// finished as well.
        /// </summary>
        private HashSet<Stage> completedStages = new HashSet<Stage>();
        /// <summary>
        /// Holds the integer value of the stage on screen, or NONE when no stage is shown.
        /// </summary>
        private int currStage = NONE;
        private int stagesCount;
        private bool completed;

        private void Start()
        {
            // This counts all ten names, None included, and is compared with completedStages,
            // which also always contains None.
            stagesCount = Enum.GetNames(typeof(Stage)).Length;
            completedStages.Add(Stage.None);
            completed = false;
        }

        public void Reset()
        {
            // The shown stage is reverted first, while its index still points at the visible
            // panel. The loop below sets every index back to 0.
            if (currStage != NONE) Tutorials[currStage].Reset(true);
            for (int i = 0; i < Tutorials.Length; i++) Tutorials[i].Reset();

            currStage = NONE;
            completed = false;
            stages.Clear();
            completedStages.Clear();
            completedStages.Add(Stage.None);
        }

        // called when quest ends (prematurely)
        public void SoftReset()
        {
            if (!completed && currStage != NONE)
            {
                // The stage is put back unstarted, its controls and time restored, so it shows
                // from its first panel when it comes again.
                Tutorials[currStage].Reset(true);
                Header.SetActive(false);
                // Queued stages are dropped, but finished ones are kept.
                stages.Clear();

                currStage = NONE;
            }
        }

        public void SubmitTutorialStage(int s)
        {
            // Takes the stage as its integer value, for example 4 for QuestInfo.
            SubmitTutorialStage((Stage)s);
        }

        // queues the stage and displays it if it hasn't been completed
        public bool SubmitTutorialStage(Stage s)
        {
            // Rejects stages already finished, on screen or queued.
            if (completed || completedStages.Contains(s) || (int)s == currStage || stages.Contains(s)) return false;

            // A stage is only shown at once when no other is on screen; otherwise it waits its
            // turn in the queue.
            stages.Enqueue(s);
            DisplayTutorial();

            return true;
        }

        private void DisplayTutorial()
        {
            if (currStage == NONE && stages.Count > 0)
            {
                currStage = (int)stages.Dequeue();
                Tutorials[currStage].Display();
                Header.SetActive(true);
            }
        }

        // completes a tutorial step
        public void DismissTutorial()
        {
            if (!completed && currStage != NONE)
            {
                // Dispose hides the current panel and moves on. It returns true only after the
                // last panel, when the stage is recorded and the next queued stage is shown.
                if (Tutorials[currStage].Dispose())
                {
                    completedStages.Add((Stage)currStage);
                    currStage = NONE;
                    Header.SetActive(false);
                    DisplayTutorial();
                }
                else
                {
                    Tutorials[currStage].Display();
                }
            }

            // For example, once the ninth real stage is added, the set holds ten entries, equal to
            // stagesCount.
            if (stagesCount == completedStages.Count) completed = true;
        }

        // called when a panel in a tutorial is dismissed from outside of the current tutorial-stage
        public void DismissTutorial(string tutorial)
        {
            if (!completed && currStage != NONE)
            {
                // The argument must be two integers separated by a dot, such as "2.1" for panel 1
                // of Retirement; Int32.Parse throws on anything else.
                string[] parts = tutorial.Split('.');
                int stageId = Int32.Parse(parts[0]);
                int panelId = Int32.Parse(parts[1]);

                // Only the panel currently on screen of the current stage is dismissed; a name for
                // any other panel does nothing.
                if (stageId == currStage && panelId == Tutorials[currStage].PanelIndex)
                {
                    DismissTutorial();
                }
            }
        }

        public bool StageCompleted(Stage s)
        {
            if (completed || completedStages.Contains(s)) return true;
            return false;
        }

        public bool IsInStage(Stage s)
        {
            if (completed || currStage != (int)s) return false;
            return true;
        }

        public bool HasPanelShown(string p)
        {
            if (completed) return true;
            else
            {
                // Only panels already passed in the current stage count. With no stage shown, the
                // answer is false.
                return (currStage != NONE && Tutorials[currStage].HasPanelShown(p));
            }
            
        }

        public JSONNode Serialize()
        {
            var jTut = new JSONArray();
            int i = 0;

            // The None entry is saved too, as -1.
            foreach (var stage in completedStages) jTut[i++] = new JSONData((int)stage);

            return jTut;
        }

        public void Deserialize(JSONNode jTut)
        {
            // The loaded -1 for None adds nothing, since the set already holds None after Reset.
            Reset();
            var array = jTut.AsArray;

            for (int i = 0; i < array.Count; i++)
            {
                completedStages.Add((Stage)array[i].AsInt);
            }

            if (completedStages.Count == stagesCount) completed = true;

        }

        // common behavior tutorial stage
        public void ShowInnTutorial_1()
        {
            // Shop comes first. Once it is finished, Retirement and Questboard are queued in that
            // order.
            if(StageCompleted(Stage.Shop))
            {
                ShowInnTutorial_2();
            }
            else
            {
                SubmitTutorialStage(Stage.Shop);
            }
        }

        public void ShowInnTutorial_2()
        {
            SubmitTutorialStage(Stage.Retirement);
            SubmitTutorialStage(Stage.Questboard);
        }

        public void ShowCommSkillTutorial()
        {
            // The stage is only offered when the player is eligible for the commoner skill.
            if (GameManager.StaticPlayerInstance.IsCommonerSkillEligible)
            {
                SubmitTutorialStage(Stage.CommSkill);
            }
        }

        /// <summary>
        /// One tutorial stage: a run of panels shown one at a time. While it runs it can pause the
        /// game and flip a set of controls. currIndex goes from 0 (not yet shown) to Panels.Length
        /// (finished).
        /// </summary>
        [System.Serializable]
        public class Tutorial
        {
            public bool Completed { get { return currIndex == Panels.Length; } }
            public bool Unstarted { get { return currIndex == 0; } }
            public int PanelIndex { get { return currIndex; } }

            public GameObject[] Panels;
            private int currIndex;
            public Button[] BtnsToHandle;
            public GameObject[] GosToHandle;
            public bool PauseGame;

            private void ToggleControls()
            {
                // Each control is inverted, not set, so calls must come in pairs: one when the
                // stage starts and one when it ends or is reverted.
                for (int i = 0; i < BtnsToHandle.Length; i++) BtnsToHandle[i].interactable = !BtnsToHandle[i].interactable;
                for (int i = 0; i < GosToHandle.Length; i++) GosToHandle[i].SetActive(!GosToHandle[i].activeSelf);
            }

            /// <summary>
            /// Reverting hides the panel on screen and restores the controls and the time scale.
            /// </summary>
            public void Reset(bool revert = false)
            {
                // A finished tutorial has already restored its controls and time scale, and
                // currIndex would be past the last panel.
                if(revert && !Completed)
                {
                    Panels[currIndex].SetActive(false);
                    if (PauseGame) Time.timeScale = 1f;
                    ToggleControls();
                }

                currIndex = 0;
            }

            public void Display()
            {
                if (!Completed)
                {
                    if (Unstarted)
                    {
                        // Pausing and flipping the controls happen only for the first panel. Later
                        // panels reuse this path just to show themselves.
                        if (PauseGame) Time.timeScale = 0f;
                        ToggleControls();
                    }

                    var locTransform = Panels[currIndex].transform.Find("Loc_Text");
                    if (locTransform != null)
                    {
                        // The localisation key is taken from the name of Loc_Text's first child,
                        // which must parse as an integer.
                        locTransform.GetComponent<Text>().text = Locale._(Int32.Parse(locTransform.GetChild(0).name));
                    }
                    Panels[currIndex].SetActive(true);
                }
            }

            public bool Dispose()
            {
                if (!Completed)
                {
                    Panels[currIndex].SetActive(false);
                    currIndex++;
                    if (Completed)
                    {
                        // Reaching the end undoes what Display did for the first panel.
                        if (PauseGame) Time.timeScale = 1f;
                        ToggleControls();
                    }
                }

                return Completed;
            }

            public bool HasPanelShown(string s)
            {
                // Only panels before currIndex count, so the panel now on screen is not yet
                // counted.
                for (int i = 0; i < currIndex; i++) 
                    if (Panels[i].name == s) 
                        return true;

                return false;
            }
        }
    }
}
