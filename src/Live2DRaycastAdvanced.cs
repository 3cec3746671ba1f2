/*
 * Casts a ray from the main camera through the mouse position into a Live2D Cubism model and
 * records how many drawables were hit and their names. There is no work in OnEnter. OnUpdate casts
 * on every frame, or only on the frame the left button goes down when onMouseClick is set, and the
 * action does not finish on its own.
 */
using UnityEngine;
using Live2D.Cubism.Framework.Raycasting;
using HutongGames.PlayMaker;

namespace HutongGames.PlayMaker.Actions
{
    [ActionCategory("Live2D")]
    [Tooltip("Live2Dモデルにレイキャストを行い、ヒット数とパーツ名一覧を格納します。")]
    public class Live2DRaycastAdvanced : FsmStateAction
    {
        [RequiredField]
        [CheckForComponent(typeof(CubismRaycaster))]
        [Tooltip("Raycastを行うLive2DモデルのGameObject")]
        public FsmOwnerDefault gameObject;

        [UIHint(UIHint.Variable)]
        [Tooltip("ヒットしたパーツの数を格納するInt変数")]
        public FsmInt storeHitCount;

        [UIHint(UIHint.Variable)]
        [ArrayEditor(VariableType.String, "", 0, 0, 65536)]
        [Tooltip("ヒットしたDrawableの名前一覧を格納するArray変数")]
        public FsmArray storeHitNames;

        private CubismRaycaster _raycaster;

        /// <summary>
        /// A hit buffer allocated once and reused for every cast. Raycast fills it and returns how
        /// many of its entries are valid.
        /// </summary>
        private CubismRaycastHit[] _results = new CubismRaycastHit[16];
    

        [Tooltip("クリックした時に実行するかどうか")]
        public bool onMouseClick = true;

        public override void Reset()
        {
            gameObject = null;
            storeHitCount = null;
            storeHitNames = null;
            onMouseClick = true;
        }

        public override void OnUpdate()
        {
            if (onMouseClick && !Input.GetMouseButtonDown(0)) return;
            DoRaycast();
        }

        private void DoRaycast()
        {
            GameObject go = Fsm.GetOwnerDefaultTarget(gameObject);
            if (go == null) return;

            // The raycaster is looked up only once and then kept, even if the target later
            // resolves to a different object.
            if (_raycaster == null)
            {
                _raycaster = go.GetComponent<CubismRaycaster>();
            }

            Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);

            // Raycast実行
            int hitCount = _raycaster.Raycast(ray, _results, 10000f);

            // ヒット数を格納
            storeHitCount.Value = hitCount;

            // ヒットしたパーツ名の配列を作成
            string[] names = new string[hitCount];
            // A new array of exactly hitCount names is built on each cast, so a cast with no hits
            // stores an empty array.
            for (int i = 0; i < hitCount; i++)
            {
                names[i] = _results[i].Drawable.name;
            }

            // 名前配列をArray変数に格納
            storeHitNames.Values = names;
        }
    }
}
