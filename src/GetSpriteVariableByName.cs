/*
 * Looks up an FSM Object variable by a name held in a string and copies its current value into the
 * result variable, once on entry or on every frame. Nothing is written when the name is empty or
 * no variable with that name is found, so the result keeps its previous value.
 */
using UnityEngine;
using HutongGames.PlayMaker;

namespace HutongGames.PlayMaker.Actions
{
    [ActionCategory("Variable")]
    [Tooltip("指定した名前のSprite(Object)変数を探し、別のSprite変数に代入します。")]
    public class GetSpriteVariableByName : FsmStateAction
    {
        [RequiredField]
        [Tooltip("探したい変数の名前（文字列）")]
        public FsmString variableName;

        [RequiredField]
        [UIHint(UIHint.Variable)]
        [ObjectType(typeof(Sprite))]
        [Tooltip("見つかったSpriteを格納する変数")]
        public FsmObject storeResult;

        [Tooltip("毎フレーム実行する場合にチェックを入れます")]
        public bool everyFrame = false;

        public override void Reset()
        {
            variableName = null;
            storeResult = null;
            everyFrame = false;
        }

        public override void OnEnter()
        {
            DoFindVariable();

            if (!everyFrame)
            {
                Finish();
            }
        }

        public override void OnUpdate()
        {
            DoFindVariable();
        }

        private void DoFindVariable()
        {
            if (string.IsNullOrEmpty(variableName.Value)) return;

            // 文字列の名前からFSM内部のObject変数を探す
            FsmObject foundVariable = Fsm.Variables.GetFsmObject(variableName.Value);

            // The lookup searches only this FSM's own variables. Whatever object the found
            // variable holds is copied across as it is.
            if (foundVariable != null)
            {
                // storeResult の中身を foundVariable の中身から取り出して入れる
                storeResult.Value = foundVariable.Value; 
            }
        }
    }
}
