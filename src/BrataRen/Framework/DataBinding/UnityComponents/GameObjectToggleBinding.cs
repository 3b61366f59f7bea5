/*
 * Shows or hides sceneObject from a bool value; with invert set, a true value hides it instead.
 */
using UnityEngine;
using UnityEngine.UI;

namespace BrataRen.Framework.DataBinding.UnityComponents
{
    public class GameObjectToggleBinding : ComponentBinding<GameObject, bool>
    {
        public GameObject sceneObject;
        public bool invert = false;

        protected override void OnValueChanged(bool enable)
        {
            sceneObject.SetActive(invert ? !enable : enable);
        }
    }
}
