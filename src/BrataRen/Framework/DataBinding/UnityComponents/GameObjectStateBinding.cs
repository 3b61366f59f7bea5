/*
 * Shows one group of GameObjects per string state. When the bound value changes, every object
 * listed under any state is switched off. Then the objects of the first entry whose name equals
 * the new value are switched on.
 */
using System;
using UnityEngine;

namespace BrataRen.Framework.DataBinding.UnityComponents
{
    [Serializable]
    public class GameObjectState
    {
        public string state;
        public GameObject[] enable;
    }
    
    public class GameObjectStateBinding : ComponentBinding<GameObject, string>
    {
        private string currentState;
        public GameObjectState[] states;

        /// <summary>
        /// Disabling runs before enabling, so an object listed under several states stays on when
        /// the matched state includes it. A value that matches no entry leaves every listed object
        /// off. Because currentState starts null, a first value of null changes nothing.
        /// </summary>
        protected override void OnValueChanged(string value)
        {
            if (currentState != value)
            {
                currentState = value;

                foreach (GameObjectState s in states)
                {
                    foreach (GameObject e in s.enable)
                    {
                        e.SetActive(false);
                    }
                }

                foreach (GameObjectState s in states)
                {
                    if (string.Equals(s.state, currentState))
                    {
                        foreach (GameObject e in s.enable)
                        {
                            e.SetActive(true);
                        }

                        break;
                    }
                }
            }
        }
    }
}
