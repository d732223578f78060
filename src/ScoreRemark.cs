/*
 * Shows a remark picked to fit the current score or highscore. Start downloads a text file from
 * url, where each line reads as a score and a remark separated by " ;; ". Each remark is added to
 * every Pair whose Score matches. It then fills Text from the first suitable Pair. If the download
 * fails, parsing is skipped, but remarks set up in the list are still used.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

namespace WelneDor.BitPit
{
    public class ScoreRemark : MonoBehaviour
    {
        [System.Serializable]
        public struct Pair
        {
            public int Score;
            public List<string> Remarks;
        }

        public enum ScoreType
        {
            Score,
            Highscore
        }

        public ScoreType Type;
        public Text Text;
        public List<Pair> Remarks;

        public string url = "http://scores.example/bitpit/remarks.txt";

        IEnumerator Start()
        {
            string[] lineSplitter = new string[] { " ;; " };

            WWW www = new WWW(url);

            yield return www;

            if (string.IsNullOrEmpty(www.error))
            {
                using (StringReader stringReader = new StringReader(www.text))
                {
                    string s;
                    while ((s = stringReader.ReadLine()) != null)
                    {
                        // Example: "10 ;; Nice" gives ["10", "Nice"], and any parts after the
                        // second are ignored.
                        string[] parts = s.Split(lineSplitter, System.StringSplitOptions.RemoveEmptyEntries);

                        if (parts.Length < 2)
                            continue;

                        int score;
                        if (!int.TryParse(parts[0], out score))
                            continue;

                        foreach (Pair p in Remarks)
                        {
                            if (p.Score == score)
                            {
                                // Pair is a struct, so p is a copy, but Remarks is a shared list
                                // reference, so the add reaches the stored Pair.
                                p.Remarks.Add(parts[1]);
                            }
                        }
                    }
                }
            }
            www.Dispose();

            // The first Pair in list order that has remarks and whose Score is at least the value
            // wins. Example: Scores 10 and 50 with value 30 choose 50. If none fits, Text stays
            // unchanged.
            foreach (Pair p in Remarks)
            {
                if (p.Remarks.Count > 0)
                {
                    int value = Type == ScoreType.Score ? MasterController.Score : MasterController.Highscore;

                    if (value <= p.Score)
                    {
                        // The integer Random.Range excludes its upper bound, so every index is
                        // valid.
                        Text.text = p.Remarks[Random.Range(0, p.Remarks.Count)];
                        break;
                    }
                }
            }
        }
    }
}
