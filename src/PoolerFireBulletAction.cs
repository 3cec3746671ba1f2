/*
 * Takes an inactive object from a named pool and places it at the owner's position, using the
 * owner's rotation turned by angleOffset around z. It then activates the object, launches it along
 * its local up axis if it has a Rigidbody2D, and starts a PoolTimer that deactivates it after
 * lifeTime seconds. The action runs once on entry and finishes. Here, returning an object to the
 * pool simply means deactivating it.
 */
using UnityEngine;
using HutongGames.PlayMaker;

namespace HutongGames.PlayMaker.Actions
{
    [ActionCategory("Pooler")]
    [Tooltip("PoolerPoolで作成したプールから弾を射出します。")]
    public class PoolerFireBulletAction : FsmStateAction
    {
        [RequiredField]
        [Tooltip("発射元（自機）")]
        public FsmOwnerDefault owner;

        [RequiredField]
        [Tooltip("PoolerPoolで設定したプールの名前")]
        public FsmString poolName;

        [RequiredField]
        [Tooltip("弾の移動速度")]
        public FsmFloat speed;

        [RequiredField]
        [Tooltip("弾の寿命（秒）。寿命が来ると自動で非アクティブになりプールに戻ります。")]
        public FsmFloat lifeTime;

        [Tooltip("発射角度の微調整")]
        public FsmFloat angleOffset;
        
        public override void Reset()
        {
            owner = null;
            poolName = "";
            speed = 10f;
            lifeTime = 2f;
            angleOffset = 0f;
        }

        public override void OnEnter()
        {
            FireFromPool();
            Finish();
        }

        private void FireFromPool()
        {
            GameObject go = Fsm.GetOwnerDefaultTarget(owner);
            // A missing owner or an empty pool name fires nothing.
            if (go == null || string.IsNullOrEmpty(poolName.Value)) return;

            // シーン内の PoolerPool を探す
            if (PoolerPool.current == null)
            {
                Debug.LogError("シーンに PoolerPool アクションを実行しているFSMが見つかりません。");
                return;
            }

            // プールから非アクティブなオブジェクトを取得
            GameObject projectile = PoolerPool.current.GetPooledObject(poolName.Value);

            if (projectile != null)
            {
                // 位置・角度のリセットと設定
                projectile.transform.position = go.transform.position;
                projectile.transform.rotation = go.transform.rotation;
                // Rotate applies the offset after the owner's rotation is copied. For example, an
                // owner at 90 degrees around z with an offset of 15 gives 105 degrees.
                projectile.transform.Rotate(0, 0, angleOffset.Value);

                // オブジェクトを有効化（Activeにする）
                projectile.SetActive(true);

                // Rigidbody2D がついている場合は物理挙動をリセットして発射
                Rigidbody2D rb = projectile.GetComponent<Rigidbody2D>();
                if (rb != null)
                {
                    rb.linearVelocity = Vector2.zero;
                    // Velocity and spin are cleared first, so motion left over from the object's
                    // previous use does not carry into the new shot.
                    rb.angularVelocity = 0;
                    // transform.up is converted to a Vector2 here, which drops its z part.
                    rb.linearVelocity = projectile.transform.up * speed.Value;
                }

                // 寿命タイマーの設定
                // オブジェクト自体にタイマーを持たせ、時間経過で自分自身を非アクティブに戻す
                var timer = projectile.GetComponent<PoolTimer>();
                // The timer is added the first time a pooled object is fired, and the same timer
                // is reused on later shots.
                if (timer == null) timer = projectile.AddComponent<PoolTimer>();
                timer.StartTimer(lifeTime.Value);
            }
        }
    }

    // プレハブに自動付与して寿命を管理するスクリプト
    public class PoolTimer : MonoBehaviour
    {
        public void StartTimer(float time)
        {
            // CancelInvoke drops any deactivation still pending from an earlier shot. Reusing an
            // object before it expires therefore restarts the countdown instead of cutting the new
            // flight short.
            CancelInvoke();
            Invoke(nameof(BackToPool), time);
        }

        private void BackToPool()
        {
            gameObject.SetActive(false);
        }
    }
}
