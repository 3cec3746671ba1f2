/*
 * Computes where a target sits relative to a reference object and writes the x and y parts to two
 * optional float variables, once or every frame. In local space, the target's world position is
 * mapped through the reference transform, so its rotation, scale and mirroring change the result.
 * Otherwise the result is the plain difference of world positions.
 */
using UnityEngine;
using HutongGames.PlayMaker;

namespace HutongGames.PlayMaker.Actions
{
    [ActionCategory("Math")]
    [Tooltip("指定したゲームオブジェクトから見たターゲットの相対的な位置(X, Y)を算出します。")]
    public class GetRelativePosition : FsmStateAction
    {
        [RequiredField]
        [Tooltip("基準となるオブジェクト（自分）。")]
        public FsmOwnerDefault gameObject;

        [RequiredField]
        [Tooltip("位置を調べたい対象（ターゲット）。")]
        public FsmGameObject target;

        [UIHint(UIHint.Variable)]
        [Tooltip("算出した相対的なX距離を格納する変数。")]
        public FsmFloat storeX;

        [UIHint(UIHint.Variable)]
        [Tooltip("算出した相対的なY距離を格納する変数。")]
        public FsmFloat storeY;

        [Tooltip("基準オブジェクトの向き（回転）を考慮したローカル座標で算出する場合はチェック。単なる座標の差分ならチェックなし。")]
        public bool localSpace;

        [Tooltip("毎フレーム実行します。")]
        public bool everyFrame = false;

        public override void Reset()
        {
            gameObject = null;
            target = null;
            storeX = null;
            storeY = null;
            // Reset turns local space on, whereas a newly constructed action keeps the field's
            // default of false.
            localSpace = true;
            everyFrame = false;
        }

        public override void OnEnter()
        {
            DoCalculateRelativePosition();

            if (!everyFrame)
            {
                Finish();
            }
        }

        public override void OnUpdate()
        {
            DoCalculateRelativePosition();
        }

        private void DoCalculateRelativePosition()
        {
            GameObject go = Fsm.GetOwnerDefaultTarget(gameObject);
            GameObject targetGo = target.Value;

            // If either object is missing, both outputs stay unchanged for this evaluation.
            if (go == null || targetGo == null) return;

            Vector3 relativePos;

            if (localSpace)
            {
                // 基準オブジェクトの向き（回転・反転）を考慮したローカルな座標
                relativePos = go.transform.InverseTransformPoint(targetGo.transform.position);
            }
            else
            {
                // ローカル座標系を使わない、単なるワールド座標の差分
                relativePos = targetGo.transform.position - go.transform.position;
            }

            // 変数に代入
            if (!storeX.IsNone)
            {
                // The z part is dropped. Either output can be left as None and is then skipped.
                storeX.Value = relativePos.x;
            }
            
            if (!storeY.IsNone)
            {
                storeY.Value = relativePos.y;
            }
        }
    }
}
