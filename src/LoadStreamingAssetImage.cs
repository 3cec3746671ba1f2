/*
 * Loads a PNG or JPG from StreamingAssets through UnityWebRequest in a coroutine and stores the
 * result in a Texture variable, and optionally in a Sprite variable. OnEnter starts the coroutine,
 * and the action then stays active with an empty OnUpdate until the coroutine calls Finish. On
 * failure it logs an error, sends failureEvent if one is set, and finishes.
 */
using System.Collections;
using System.IO;
using UnityEngine;
using UnityEngine.Networking;

namespace HutongGames.PlayMaker.Actions
{
    [ActionCategory("Custom Actions")]
    [Tooltip("StreamingAssets内のPNG/JPG画像を読み込み、完了するまで待機してからPlayMakerのTexture変数やSprite変数に格納します。(Android対応版)")]
    public class LoadStreamingAssetImage : FsmStateAction
    {
        [RequiredField]
        [Tooltip("StreamingAssetsフォルダ以降のファイルパスを入力してください。\n(例: UserData/image/001.png)")]
        public FsmString relativePath;

        [UIHint(UIHint.Variable)]
        [Tooltip("【重要】読み込んだ画像を格納するPlayMaker標準の『Texture』変数。\nSetCubismMainTextureなどの『FsmTexture』要求アクションへそのまま渡せます。")]
        public FsmTexture storeTexture; 

        [UIHint(UIHint.Variable)]
        [ObjectType(typeof(Sprite))]
        [Tooltip("読み込んだ画像を格納する『Sprite』型オブジェクト変数（UIやSpriteRenderer用・任意）")]
        public FsmObject storeSprite;

        [Tooltip("画像が読み込めなかった場合に送信するエラーイベント（任意）")]
        public FsmEvent failureEvent;

        /// <summary>
        /// Set when the coroutine starts, and cleared on each exit path of the coroutine.
        /// </summary>
        private bool isLoading = false;

        public override void Reset()
        {
            relativePath = "UserData/image/001.png";
            storeTexture = null;
            storeSprite = null;
            failureEvent = null;
            isLoading = false;
        }

        public override void OnEnter()
        {
            // An empty path fails at once, before any request is made.
            if (string.IsNullOrEmpty(relativePath.Value))
            {
                LogWarning("パスが空っぽです。");
                Fsm.Event(failureEvent);
                Finish();
                return;
            }

            isLoading = true;
            StartCoroutine(LoadImageRoutine());
        }

        // 読み込みが完了したら自動でFinishするため、OnUpdateによる監視ループは空にしておきます。
        // (FsmStateActionでは、コルーチンが完了して Finish() が呼ばれるまで次の処理に進みません)
        public override void OnUpdate()
        {
        }

        private IEnumerator LoadImageRoutine()
        {
            // Path.Combine joins the StreamingAssets root and the relative path, such as
            // UserData/image/001.png, using the platform's separator.
            string fullPath = Path.Combine(Application.streamingAssetsPath, relativePath.Value);

            // プラットフォームによって "file://" プレフィックスの必要有無を自動判定
            if (!fullPath.Contains("://"))
            {
                fullPath = "file://" + fullPath;
            }

            // The using block disposes the request on every exit, including the yield break in the
            // error branch.
            using (UnityWebRequest request = UnityWebRequestTexture.GetTexture(fullPath))
            {
                // 通信・読み込みが完了するまで待機（ここで処理がストップします）
                yield return request.SendWebRequest();

                // Any result other than Success, whether from a connection, protocol or
                // data-processing error, ends the action along this path.
                if (request.result != UnityWebRequest.Result.Success)
                {
                    LogError($"画像のロードに失敗しました ({request.error}): {fullPath}");
                    isLoading = false;
                    
                    if (failureEvent != null)
                    {
                        Fsm.Event(failureEvent);
                    }
                    Finish();
                    yield break;
                }

                // Decodes the downloaded bytes into a new Texture2D.
                Texture2D downloadedTexture = DownloadHandlerTexture.GetContent(request);
                
                if (downloadedTexture != null)
                {
                    // ドット絵などを綺麗に見せたい場合はPointに、滑らかにしたい場合はBilinearに変更可能
                    downloadedTexture.filterMode = FilterMode.Point;

                    // 1. PlayMaker標準のTexture変数（SetCubismMainTextureなどに渡す用）
                    if (storeTexture != null)
                    {
                        storeTexture.Value = downloadedTexture;
                    }

                    // 2. Sprite変数にも持たせる（UIやSprite描画用）
                    if (storeSprite != null)
                    {
                        // The sprite covers the whole texture, with a centred pivot and 100 pixels
                        // per unit. For example, a 256 by 128 image becomes 2.56 by 1.28 units.
                        Sprite generatedSprite = Sprite.Create(
                            downloadedTexture, 
                            new Rect(0, 0, downloadedTexture.width, downloadedTexture.height), 
                            new Vector2(0.5f, 0.5f), 
                            100f
                        );
                        storeSprite.Value = generatedSprite;
                    }

                    isLoading = false;
                    Finish(); // 全ての処理が終わったら次の状態へ進む
                }
                else
                {
                    LogError($"テクスチャの生成に失敗しました: {fullPath}");
                    isLoading = false;
                    if (failureEvent != null) Fsm.Event(failureEvent);
                    Finish();
                }
            }
        }
    }
}
