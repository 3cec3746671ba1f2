/*
 * Picks a random point inside a 2D collider by rejection sampling. It draws uniform points in the
 * collider's axis-aligned bounds and keeps the first one that OverlapPoint accepts. The point is
 * written to a Vector2 variable once on entry, or on every frame.
 */
using UnityEngine;
using HutongGames.PlayMaker;

namespace HutongGames.PlayMaker.Actions
{
    [ActionCategory(ActionCategory.Physics)]
    [Tooltip("指定したコライダー（2D）の範囲内からランダムな座標を取得します。")]
    public class GetRandomPointInCollider : FsmStateAction
    {
        [RequiredField]
        [CheckForComponent(typeof(Collider2D))]
        [Tooltip("範囲となるコライダーを持つオブジェクト")]
        public FsmOwnerDefault gameObject;

        [RequiredField]
        [UIHint(UIHint.Variable)]
        [Tooltip("取得した座標を格納する変数")]
        public FsmVector2 storeVector2;

        [Tooltip("毎フレーム実行する場合にチェック")]
        public bool everyFrame;

        public override void Reset()
        {
            gameObject = null;
            storeVector2 = null;
            everyFrame = false;
        }

        public override void OnEnter()
        {
            DoGetRandomPoint();

            if (!everyFrame)
            {
                Finish();
            }
        }

        public override void OnUpdate()
        {
            DoGetRandomPoint();
        }

        private void DoGetRandomPoint()
        {
            GameObject go = Fsm.GetOwnerDefaultTarget(gameObject);
            if (go == null) return;

            // The Collider2D that GetComponent returns is used. If the object or the collider is
            // missing, the variable keeps its previous value.
            Collider2D col = go.GetComponent<Collider2D>();
            if (col == null) return;

            // コライダーのバウンディングボックス（バウンズ）を取得
            Bounds bounds = col.bounds;

            Vector2 randomPoint;
            // Counts the tries, with a limit of 100. If no try lands inside the shape, the last
            // sampled point is still stored; it lies within the bounds but may be outside the
            // shape.
            int iterations = 0;

            // ループ処理：外接矩形内の乱数を出し、コライダーの中に点(OverlapPoint)があるまでループ
            do
            {
                // バウンディングボックス内のランダムな座標を生成
                float randomX = Random.Range(bounds.min.x, bounds.max.x);
                float randomY = Random.Range(bounds.min.y, bounds.max.y);
                
                // Bounds is three-dimensional, but only x and y are sampled, matching the 2D
                // physics query that follows.
                randomPoint = new Vector2(randomX, randomY);
                
                iterations++;
            }
            // 形状の中に収まるか判定。無限ループ防止のため、100回試行しても見つからなければ抜ける
            while (!col.OverlapPoint(randomPoint) && iterations < 100);

            // 変数に格納
            storeVector2.Value = randomPoint;
        }
    }
}
