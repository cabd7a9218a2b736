/*
 * Creates one child AudioSource per pay line at Start. The Play overloads then rotate through
 * these sources in turn, so sounds that follow one another use different sources.
 */
using System.Collections.Generic;
using UnityEngine;
using SolvoTix;
using Beebyte.Obfuscator;

namespace TELRELOR
{
    public class WinLinesSounds : MonoBehaviourGM
    {
        int actSound = -1;
        List<GameObject> list = new List<GameObject>();

        void Start()
        {
            // The pay-line count is read once at Start; i holds the count and j the index.
            for (int i = gm.payLines.Lines.Count, j = 0; j < i; j++)
            {
                GameObject go = new GameObject();

                go.name = "sound_" + j;
                go.transform.parent = transform;
                go.AddComponent<AudioSource>();
                go.GetComponent<AudioSource>().loop = false;
                go.GetComponent<AudioSource>().playOnAwake = false;

                list.Add(go);
            }
        }

        public void Play(bool wild)
        {
            actSound++;
            // Starting from -1, the first call uses source 0; with 3 sources the order is 0, 1, 2,
            // 0. An empty list makes this modulo throw DivideByZeroException.
            actSound %= list.Count;

            Exts.PlaySoundWithVolumeCheck(list[actSound], (wild) ? "wild" : "win");
        }

        public void Play(string soundName)
        {
            actSound++;
            actSound %= list.Count;

            Exts.PlaySoundWithVolumeCheck(list[actSound], soundName);
        }

        public override void OnDestroy()
        {
            base.OnDestroy();
            list.ClearItems();
        }
    }
}
