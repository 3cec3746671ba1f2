/*
 * Builds named pools of inactive prefab copies when the action enters and keeps them in a static
 * dictionary shared by every PoolerPool. GetPooledObject hands out inactive copies by name and is
 * reached through the static current. The action finishes on entry, so it does no work on later
 * frames.
 */
using System.Collections.Generic;
using UnityEngine;
using HutongGames.PlayMaker;

namespace HutongGames.PlayMaker.Actions
{
    [ActionCategory("Pooler")]
    [Tooltip("プレハブのコピーを非アクティブで作成し、名前を付けたプールとして保持します。PoolerFireBulletActionはここから弾を取り出します。")]
    public class PoolerPool : FsmStateAction
    {
        // 最後に実行されたPoolerPool。どのPoolerPoolで作ったプールもここから名前で探せます
        public static PoolerPool current;

        // プールの名前ごとのコピーの一覧（全てのPoolerPoolアクションで共有）
        private static readonly Dictionary<string, List<GameObject>> pools = new Dictionary<string, List<GameObject>>();

        [RequiredField]
        [Tooltip("プールの名前。PoolerFireBulletActionで同じ名前を指定します。")]
        public FsmString poolName;

        [RequiredField]
        [Tooltip("プールするプレハブ（弾など）")]
        public FsmGameObject prefab;

        [RequiredField]
        [Tooltip("あらかじめ作成しておくコピーの数")]
        public FsmInt amount;

        public override void Reset()
        {
            poolName = "";
            prefab = null;
            amount = 10;
        }

        public override void OnEnter()
        {
            CreatePool();
            Finish();
        }

        private void CreatePool()
        {
            // Without a prefab or a name nothing is built and current keeps its old value; an
            // amount of zero or below stores an empty list.
            if (prefab.Value == null || string.IsNullOrEmpty(poolName.Value)) return;

            // 指定した数だけコピーを作り、非アクティブにしてプールに入れる
            List<GameObject> pool = new List<GameObject>();
            for (int i = 0; i < amount.Value; i++)
            {
                GameObject obj = Object.Instantiate(prefab.Value);
                obj.SetActive(false);
                pool.Add(obj);
            }

            // A second pool under the same name replaces the earlier list.
            pools[poolName.Value] = pool;
            current = this;
        }

        // 指定した名前のプールから非アクティブなオブジェクトを返します。全て使用中か、プールが無ければnull
        public GameObject GetPooledObject(string poolName)
        {
            List<GameObject> pool;
            if (!pools.TryGetValue(poolName, out pool)) return null;

            // Copies are scanned in creation order, so the same first inactive copy comes back
            // until the caller activates it.
            foreach (GameObject obj in pool)
            {
                if (!obj.activeSelf) return obj;
            }
            return null;
        }
    }
}
