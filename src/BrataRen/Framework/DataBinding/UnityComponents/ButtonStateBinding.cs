/*
 * Switches a Button's look and interactability between named states chosen by a string value. Each
 * State lists child objects to show or hide and says whether the button is interactable. Awake
 * builds a "default" state from which children are active at that moment and appends it to the
 * inspector list. Each non-empty value reapplies that default first, then lays the named state on
 * top. ButtonToggleBinding sets interactable directly from a bool.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace BrataRen.Framework.DataBinding.UnityComponents
{
    [Serializable]
    public class State
    {
        public string                   stateId;
        public bool                     isInteractable;
        public List<GameObject>         enabledState = new List<GameObject>();
        public List<GameObject>         disabledState = new List<GameObject>();
    }

    /// <summary>
    /// 버튼의 활성화/선택 상태에 따라 관련 오브젝트의 모습을 달리한다.
    /// </summary>
    public class ButtonStateBinding : ComponentBinding<Button, string>
    {
        public List<State>              buttonStates;
        private State                   defaultState;

        public string                   lastStateId = string.Empty;
        public string                   currentStateId = string.Empty;

        protected override void Awake()
        {
            // setup default state
            defaultState = new State();
            defaultState.stateId = "default";
            // Passing true includes inactive objects and all descendants; the result also contains
            // this transform itself, hence the skip below.
            Transform[] children = GetComponentsInChildren<Transform>(true);
            foreach (var child in children)
            {
                if (child == this.transform)
                    continue;
                if (child.gameObject.activeSelf == false)
                {
                    defaultState.disabledState.Add(child.gameObject);
                }
                else
                {
                    defaultState.enabledState.Add(child.gameObject);
                }
            }
            // Appended last, so an inspector entry also named "default" is found first by
            // GetStateData and shadows this one.
            buttonStates.Add(defaultState);

            base.Awake();
        }

        override protected void OnValueChanged(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return;
            }

            // The generated default leaves isInteractable false, so a value with no matching state
            // leaves the button non-interactable in its Awake-time layout.
            SetState("default");
            SetState(value);
        }

        private void SetActiveObjects(List<GameObject> targets, bool active)
        {
            foreach (var o in targets)
            {
                o.SetActive(active);
            }
        }

        private void SetState(string stateId)
        {
            // Recorded even when no state matches the id.
            lastStateId = stateId;
            State state = GetStateData(stateId);
            if (state != null)
            {
                SetActiveObjects(state.enabledState, true);
                // Runs after the enabled list, so an object listed in both ends up inactive.
                SetActiveObjects(state.disabledState, false);
                component.interactable = state.isInteractable;
            }
        }

        private State GetStateData(string stateId)
        {
            return buttonStates.Find(o => o.stateId == stateId);
        }
    }

    public class ButtonToggleBinding : ComponentBinding<Button, bool>
    {
        protected override void OnValueChanged(bool enable)
        {
            component.interactable = enable;
        }
    }
}
