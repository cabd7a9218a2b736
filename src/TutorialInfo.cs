using System;
using System.Collections.Generic;
using System.Xml.Linq;
using UnityEngine;

namespace TELRELOR
{
    /// <summary>
    /// The tutorial steps of one scene mode, in the order of the file.
    /// </summary>
    public class TutorialInfo : ObjectGM
    {
        private List<TutInfo> tutInfos = new List<TutInfo>();

        public void Load(XElement xel, string sceneMode)
        {
            foreach (XElement xtut in xel.Elements("tut"))
            {
                this.tutInfos.Add(new TutInfo(xtut));
            }
        }

        /// <summary>
        /// Hands over every active scene object tagged with a step's id.
        /// </summary>
        public void FindGameObjects(SceneMode mode, Action<GameObject> OnGetGameObject)
        {
            foreach (TutInfo ti in this.tutInfos)
            {
                foreach (GameObject go in GameObject.FindGameObjectsWithTag(ti.Id))
                {
                    OnGetGameObject(go);
                }
            }
        }

        /// <summary>
        /// The first step, in file order, that the player's level allows, that wants to show and whose target is in the scene.
        /// </summary>
        public TutInfo CheckShowTutorial(SceneMode mode, Windows windows)
        {
            foreach (TutInfo ti in this.tutInfos)
            {
                if (this.gm.ActualLevel >= ti.MinLevel && ti.WannaShow(windows) && GameObject.FindWithTag(ti.Id) != null)
                {
                    return ti;
                }
            }
            return null;
        }

        /// <summary>
        /// Marks the steps of every scene, not only this one's, so the game scene's steps follow the lobby's.
        /// </summary>
        public void SetAllToDone(bool value)
        {
            foreach (XElement xtut in Utils.LoadConfigXML("tutorials").Root.Descendants("tut"))
            {
                Storage.SetBool("tut_" + xtut.StringAttribute("id", null), value);
            }
            Storage.Save();
        }
    }
}
