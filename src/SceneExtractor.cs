/*
 * Extracts one scene's lines from a text asset. It splits the text into lines and trims each one,
 * starts collecting after the line equal to #SCENE_START: followed by the scene ID, and stops at
 * the first #SCENE_END after that. Blank lines and the tags themselves are not collected. The
 * collected lines replace the contents of the string array variable. It runs once on entry and
 * finishes.
 */
using UnityEngine;
using HutongGames.PlayMaker;
using System.Collections.Generic;

namespace HutongGames.PlayMaker.Actions
{
    [ActionCategory("Custom ADV")]
    [Tooltip("指定されたシーンタグに該当する行を抽出し、配列に格納します。")]
    public class SceneExtractor : FsmStateAction
    {
        [RequiredField]
        [Tooltip("読み込むテキストファイル")]
        public FsmObject textFileObject;

        [RequiredField]
        [Tooltip("検索するシーンID（例：scene002）")]
        public FsmString sceneID;

        [UIHint(UIHint.Variable)]
        [ArrayEditor(VariableType.String, "", 0, 0, 65536)]
        [Tooltip("抽出した行を格納する配列変数")]
        public FsmArray outputArray;

        public override void Reset()
        {
            textFileObject = null;
            sceneID = null;
            outputArray = null;
        }

        public override void OnEnter()
        {
            ExtractScene();
            Finish();
        }

        private void ExtractScene()
        {
            TextAsset textFile = textFileObject.Value as TextAsset;
            if (textFile == null) return;

            // Splitting on the two-character line break first keeps Windows line endings from
            // producing extra empty lines. Empty entries are kept at this step but skipped later.
            string[] lines = textFile.text.Split(new[] { "\r\n", "\r", "\n" }, System.StringSplitOptions.None);
            List<string> extractedLines = new List<string>();

            bool isInsideScene = false;
            // The comparison is exact after trimming, so scene002 does not select a line reading
            // #SCENE_START:scene0021, and a space inside the tag stops it matching.
            string startTag = "#SCENE_START:" + sceneID.Value;

            for (int i = 0; i < lines.Length; i++)
            {
                string currentLine = lines[i].Trim();

                // シーン開始タグを見つけたらフラグを立てる
                if (currentLine == startTag)
                {
                    isInsideScene = true;
                    continue; // タグ自体は保存しない
                }

                // シーン終了タグを見つけたらフラグを下ろす
                if (currentLine == "#SCENE_END")
                {
                    // An end tag seen before the start tag belongs to another scene and is passed
                    // over.
                    if (isInsideScene)
                    {
                        break; // 指定したシーンを抽出し終えたらループを抜ける
                    }
                    continue;
                }

                // フラグが立っている間、かつ空行ではない場合は配列に追加
                if (isInsideScene && !string.IsNullOrEmpty(currentLine))
                {
                    extractedLines.Add(currentLine);
                }
            }

            // 配列のサイズを再定義して、抽出した行を突っ込む
            outputArray.Resize(extractedLines.Count);
            // If the start tag is never found, the list is empty and the array has been resized to
            // zero, so the variable is cleared rather than left as it was.
            for (int i = 0; i < extractedLines.Count; i++)
            {
                outputArray.Set(i, extractedLines[i]);
            }
        }
    }
}
