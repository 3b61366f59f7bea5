using System;
using UnityEngine;
using UnityEngine.UI;

namespace BrataRen.MergeKingdom.UI.Context
{
    /// <summary>
    /// A label over an object of the world.
    /// </summary>
    public class TextContextUI : MonoBehaviour
    {
        public Text text;

        public void SetText(string value)
        {
            text.text = value;
        }
    }

    /// <summary>
    /// A button over an object of the world; a click hands the data and the object's transform to
    /// the callbacks.
    /// </summary>
    public class ButtonContextUI : MonoBehaviour
    {
        public Button button;

        /// <summary>
        /// With replace, the callbacks added before are dropped.
        /// </summary>
        public void AddCallback(Action<object, Transform> callback, object data, bool replace)
        {
            if (replace)
            {
                button.onClick.RemoveAllListeners();
            }
            button.onClick.AddListener(() => callback(data, transform.parent));
        }
    }

    /// <summary>
    /// The charge of a hero pedestal and the icon of the hero it holds.
    /// </summary>
    public class PedestalContextUI : MonoBehaviour
    {
        public Transform fill;
        public Text chargeText;
        public SpriteRenderer icon;

        public void SetFill(int current, int target)
        {
            fill.localScale = new Vector3(target > 0 ? (float)current / target : 0f, 1f, 1f);
            chargeText.text = current + "/" + target;
        }

        public void SetIcon(string imagePath)
        {
            icon.sprite = Resources.Load<Sprite>(imagePath);
        }
    }
}
