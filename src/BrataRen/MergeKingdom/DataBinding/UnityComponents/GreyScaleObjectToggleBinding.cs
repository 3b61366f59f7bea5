/*
 * Swaps the material of every Image under this object, inactive ones included, between a greyscale
 * material loaded from Resources and a plain UI/Default material. Which one is used depends on the
 * configured list that the string value appears in.
 */
using System.Collections.Generic;
using BrataRen.Framework.DataBinding.UnityComponents;
using UnityEngine;
using UnityEngine.UI;

namespace BrataRen.MergeKingdom.DataBinding.UnityComponents
{
    /// <summary>
    /// 값에 따른 그레이스케일 변경
    /// </summary>
    public class GreyScaleObjectToggleBinding : ComponentBinding<GameObject, string>
    {
        public List<string> greyscaleStates;
        public List<string> normalStates;

        private Material greyScaleMaterial;
        private Material defaultMaterial;

        private void Awake()
        {
            greyScaleMaterial = Resources.Load<Material>("Material/Greyscale");
        }

        protected override void OnValueChanged(string value)
        {
            if(string.IsNullOrEmpty(value))
            {
                return;
            }

            // Greyscale is checked first, so a value in both lists turns grey; a value in neither
            // list changes nothing.
            if(greyscaleStates.Contains(value))
            {
                SetGreyScale();
                return;
            }

            if(normalStates.Contains(value))
            {
                SetFullColor();
                return;
            }
        }

        public void SetGreyScale()
        {
            // Loaded again here because SetGreyScale is public and may run before Awake has loaded
            // the material.
            if(greyScaleMaterial == null)
            {
                greyScaleMaterial = Resources.Load<Material>("Material/Greyscale");
            }

            // Passing true includes inactive Images, and the result also holds any Image on this
            // object itself.
            Image[] images = gameObject.GetComponentsInChildren<Image>(true);
            foreach(Image image in images)
            {
                image.material = greyScaleMaterial;
            }
        }

        public void SetFullColor()
        {
            // The material is created on the first call and shared by all images under this object,
            // including inactive ones.
            if(defaultMaterial == null)
            {
                defaultMaterial = new Material(Shader.Find("UI/Default"));
            }

            Image[] images = gameObject.GetComponentsInChildren<Image>(true);
            foreach(Image image in images)
            {
                image.material = defaultMaterial;
            }
        }
    }
}
