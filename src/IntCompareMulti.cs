/*
 * Scans an array of int variables for the largest or smallest value. It stores that value and its
 * index in optional outputs, then sends the event at the same position in indexEvents if one is
 * set there. It runs once on entry or on every frame; with everyFrame on, the matching event is
 * sent on each evaluation.
 */
using UnityEngine;
using HutongGames.PlayMaker;

namespace HutongGames.PlayMaker.Actions
{
    [ActionCategory(ActionCategory.Math)]
    [Tooltip("複数のInt変数を同時に比較し、最も数値が大きい（または小さい）ものを判定して、その値とインデックス、およびイベントを返します。")]
    public class IntCompareMulti : FsmStateAction
    {
        public enum Mode
        {
            FindMaximum, // Search for maximum value
            FindMinimum  // Search for minimum value
        }

        [RequiredField]
        [UIHint(UIHint.Variable)]
        [Tooltip("比較したいInt変数の配列（リスト）です。")]
        public FsmInt[] intVariables;

        [Tooltip("最も大きい値を調べるか、最も小さい値を調べるかを選択します。")]
        public Mode comparisonMode = Mode.FindMaximum;

        [UIHint(UIHint.Variable)]
        [Tooltip("判定された結果の「数値そのもの」を格納する変数（任意）")]
        public FsmInt storeResultValue;

        [UIHint(UIHint.Variable)]
        [Tooltip("判定された結果が「配列の何番目だったか（0番目〜）」を格納する変数（任意）。これを使って後続の処理を分岐させると便利です。")]
        public FsmInt storeResultIndex;

        [Tooltip("判定されたインデックス（0番目、1番目、2番目…）に応じて送信するイベント。配列の要素数と同じだけ設定しておくと便利です。")]
        public FsmEvent[] indexEvents;

        [Tooltip("毎フレームこの比較を実行するかどうか。")]
        public bool everyFrame = false;

        public override void Reset()
        {
            intVariables = null;
            comparisonMode = Mode.FindMaximum;
            storeResultValue = null;
            storeResultIndex = null;
            indexEvents = null;
            everyFrame = false;
        }

        public override void OnEnter()
        {
            DoCompare();

            if (!everyFrame)
            {
                Finish();
            }
        }

        public override void OnUpdate()
        {
            DoCompare();
        }

        private void DoCompare()
        {
            // A null or empty array stores nothing and sends no event.
            if (intVariables == null || intVariables.Length == 0) return;

            // Starting from element 0 and using strict comparisons means ties keep the earliest
            // index. For values 3, 7, 7, 2, FindMaximum gives 7 at index 1, and FindMinimum gives
            // 2 at index 3.
            int currentBestValue = intVariables[0].Value;
            int currentBestIndex = 0;

            // Loop through the remaining elements starting at index 1
            for (int i = 1; i < intVariables.Length; i++)
            {
                int val = intVariables[i].Value;

                if (comparisonMode == Mode.FindMaximum)
                {
                    if (val > currentBestValue)
                    {
                        currentBestValue = val;
                        currentBestIndex = i;
                    }
                }
                else // Mode.FindMinimum
                {
                    if (val < currentBestValue)
                    {
                        currentBestValue = val;
                        currentBestIndex = i;
                    }
                }
            }

            // Store results into optional variables if provided
            if (storeResultValue != null)
            {
                storeResultValue.Value = currentBestValue;
            }

            if (storeResultIndex != null)
            {
                storeResultIndex.Value = currentBestIndex;
            }

            // Trigger the corresponding event if it exists in the array
            if (indexEvents != null && currentBestIndex < indexEvents.Length)
            {
                // If the index is past the end of the event array, or its slot is null, no event
                // is sent. This lets indexEvents be shorter than intVariables.
                FsmEvent eventToTrigger = indexEvents[currentBestIndex];
                if (eventToTrigger != null)
                {
                    // The outputs are written before the event is sent, so the next state can
                    // already read the chosen value and index.
                    Fsm.Event(eventToTrigger);
                }
            }
        }
    }
}
