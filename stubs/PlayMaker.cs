// Stand-in for PlayMaker (HutongGames.PlayMaker): the attributes, enums and Fsm variable types that
// the actions use, FsmStateAction, and Fsm with the host's part (enter a state of actions and
// update it each frame). There are no transitions: Fsm.Event records the event it was sent.
using System;
using System.Collections;
using System.Linq;
using UnityEngine;

namespace HutongGames.PlayMaker
{
    public enum ActionCategory
    {
        Input,
        Math,
        Physics,
        Transform
    }

    public enum UIHint
    {
        Variable
    }

    public enum VariableType
    {
        String
    }

    /// <summary>
    /// These attribute constructors discard their arguments, so no category, tooltip, hint or size
    /// limit is kept, unlike PlayMaker, whose editor reads them.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class ActionCategoryAttribute : Attribute
    {
        public ActionCategoryAttribute(string category)
        {
        }

        public ActionCategoryAttribute(ActionCategory category)
        {
        }
    }

    public class TooltipAttribute : Attribute
    {
        public TooltipAttribute(string text)
        {
        }
    }

    public class RequiredFieldAttribute : Attribute
    {
    }

    public class UIHintAttribute : Attribute
    {
        public UIHintAttribute(UIHint hint)
        {
        }
    }

    public class CheckForComponentAttribute : Attribute
    {
        public CheckForComponentAttribute(Type type)
        {
        }
    }

    public class ObjectTypeAttribute : Attribute
    {
        public ObjectTypeAttribute(Type type)
        {
        }
    }

    public class ArrayEditorAttribute : Attribute
    {
        public ArrayEditorAttribute(VariableType variableType, string elementName, int fixedSize, int minSize, int maxSize)
        {
        }
    }

    public class HasFloatSliderAttribute : Attribute
    {
        public HasFloatSliderAttribute(float minValue, float maxValue)
        {
        }
    }

    public abstract class NamedVariable
    {
        public string Name { get; set; }

        /// <summary>
        /// Set for an optional variable left unassigned ("None").
        /// </summary>
        public bool IsNone { get; set; }
    }

    public class FsmFloat : NamedVariable
    {
        public float Value { get; set; }

        public static implicit operator FsmFloat(float value) => new FsmFloat { Value = value };
    }

    public class FsmInt : NamedVariable
    {
        public int Value { get; set; }

        public static implicit operator FsmInt(int value) => new FsmInt { Value = value };
    }

    public class FsmString : NamedVariable
    {
        public string Value { get; set; }

        public static implicit operator FsmString(string value) => new FsmString { Value = value };
    }

    public class FsmVector2 : NamedVariable
    {
        public Vector2 Value { get; set; }
    }

    public class FsmVector3 : NamedVariable
    {
        public Vector3 Value { get; set; }

        public static implicit operator FsmVector3(Vector3 value) => new FsmVector3 { Value = value };
    }

    public class FsmGameObject : NamedVariable
    {
        public GameObject Value { get; set; }

        public static implicit operator FsmGameObject(GameObject value) => new FsmGameObject { Value = value };
    }

    public class FsmObject : NamedVariable
    {
        public UnityEngine.Object Value { get; set; }
    }

    public class FsmTexture : NamedVariable
    {
        public Texture Value { get; set; }
    }

    public class FsmArray : NamedVariable
    {
        public object[] Values { get; set; } = new object[0];

        public void Resize(int newLength)
        {
            object[] values = Values;
            Array.Resize(ref values, newLength);
            Values = values;
        }

        public void Set(int index, object value) => Values[index] = value;
    }

    public class FsmEvent
    {
        public FsmEvent(string name)
        {
            Name = name;
        }

        public string Name { get; }
    }

    /// <summary>
    /// A GameObject field that stands for the FSM's owner when no object is given.
    /// </summary>
    public class FsmOwnerDefault
    {
        public FsmGameObject GameObject { get; set; }
    }

    public class FsmVariables
    {
        public FsmObject[] ObjectVariables { get; set; } = new FsmObject[0];

        public FsmObject GetFsmObject(string name) => ObjectVariables.FirstOrDefault(v => v.Name == name);
    }

    public class Fsm
    {
        private FsmStateAction[] actions = new FsmStateAction[0];

        public Fsm(GameObject owner)
        {
            GameObject = owner;
        }

        public GameObject GameObject { get; }

        public FsmVariables Variables { get; } = new FsmVariables();

        /// <summary>
        /// The last event that an action sent.
        /// </summary>
        public FsmEvent LastEvent { get; private set; }

        public void Event(FsmEvent fsmEvent)
        {
            if (fsmEvent != null)
            {
                LastEvent = fsmEvent;
            }
        }

        public GameObject GetOwnerDefaultTarget(FsmOwnerDefault ownerDefault)
        {
            return ownerDefault?.GameObject?.Value ?? GameObject;
        }

        /// <summary>
        /// The host's part: enters a state that holds these actions.
        /// </summary>
        public void EnterState(params FsmStateAction[] stateActions)
        {
            actions = stateActions;
            foreach (FsmStateAction action in actions)
            {
                action.Fsm = this;
                action.Finished = false;
                action.OnEnter();
            }
        }

        /// <summary>
        /// The host's part: plays frames of the state. On each, every action that has not
        /// finished updates, then the engine plays its part of the frame.
        /// </summary>
        public void Play(int frames)
        {
            for (int i = 0; i < frames; i++)
            {
                foreach (FsmStateAction action in actions.Where(a => !a.Finished))
                {
                    action.OnUpdate();
                }
                Engine.PlayFrame();
            }
        }
    }

    public abstract class FsmStateAction
    {
        public Fsm Fsm { get; internal set; }

        public bool Finished { get; internal set; }

        public virtual void Reset()
        {
        }

        public virtual void OnEnter()
        {
        }

        public virtual void OnUpdate()
        {
        }

        /// <summary>
        /// Here Finish only sets the flag that Play checks to skip OnUpdate; no FINISHED event is
        /// sent, unlike PlayMaker, which sends one once every action of the state has finished.
        /// </summary>
        public void Finish() => Finished = true;

        public void LogWarning(string text) => Debug.LogWarning(text);

        public void LogError(string text) => Debug.LogError(text);

        public void StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(routine);
    }
}
