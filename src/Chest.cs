/*
 * A select item that adds nothing to its base class's behaviour.
 */
using UnityEngine;
using TELRELOR;
using SolvoTix;

namespace TELRELOR
{
    public class Chest : BonusGameSelectItem
    {
        public Chest()
        {

        }
    }
}
