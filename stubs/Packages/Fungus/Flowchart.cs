// Stand-in for the Fungus package (the rest of its enums are in src/Fungus): a Flowchart with named
// blocks and variables; a Block runs its commands in order, at once; SetText sets its target's
// Text, MoveTo/RotateTo/ScaleTo set the target transform at once, SetAnimBool sets the animator's
// bool, Comment holds its text, InvokeEvent calls what the scene put in its event; a message runs the
// blocks that listen for it, and a block marked to run at game start runs at the end of the first
// frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Fungus
{
    public class Flowchart : MonoBehaviour
    {
        readonly List<Variable> variables = new List<Variable>();

        IEnumerator Start()
        {
            yield return new WaitForEndOfFrame();
            foreach (Block b in GetComponentsInOwnObject<Block>().Where(b => b.executeOnStart).ToList()) b.Execute();
        }

        public Block FindBlock(string blockName)
        {
            Block block = GetComponentsInOwnObject<Block>().FirstOrDefault(b => b.blockName == blockName);
            if (block == null) Debug.LogError("Block " + blockName + " not found in " + name);
            return block;
        }

        IEnumerable<T> GetComponentsInOwnObject<T>() { return gameObject.GetComponentsInChildren<T>(true).Where(c => ((Component)(object)c).gameObject == gameObject); }

        public bool ExecuteBlock(string blockName)
        {
            Block block = FindBlock(blockName);
            return block != null && ExecuteBlock(block);
        }

        /// <summary>
        /// Never refuses a block that is already running, unlike Fungus, which logs a warning and
        /// returns false.
        /// </summary>
        public bool ExecuteBlock(Block block, int commandIndex = 0, Action onComplete = null)
        {
            if (block == null) return false;
            block.Execute(commandIndex, onComplete);
            return true;
        }

        /// Runs this flowchart's blocks that listen for the message.
        public void SendFungusMessage(string message)
        {
            foreach (Block b in GetComponentsInOwnObject<Block>().Where(b => b.message == message).ToList()) b.Execute();
        }

        /// Runs the blocks of every flowchart in the scene that listen for the message.
        public static void BroadcastFungusMessage(string message)
        {
            foreach (Flowchart f in FindObjectsOfType(typeof(Flowchart)).Cast<Flowchart>().ToList()) f.SendFungusMessage(message);
        }

        public T GetVariable<T>(string key) where T : Variable { return variables.FirstOrDefault(v => v.key == key) as T; }

        T Variable<T>(string key) where T : Variable, new()
        {
            T v = GetVariable<T>(key);
            if (v == null) { v = new T { key = key }; variables.Add(v); }
            return v;
        }

        public void SetIntegerVariable(string key, int value) { Variable<IntegerVariable>(key).value = value; }
        public void SetBooleanVariable(string key, bool value) { Variable<BooleanVariable>(key).value = value; }
        public void SetStringVariable(string key, string value) { Variable<StringVariable>(key).value = value; }
    }

    public class Block : MonoBehaviour
    {
        public string blockName = string.Empty;
        /// The message that runs this block (its "Message Received" event handler), if any.
        public string message;
        /// Runs when the game starts (its "Game Started" event handler).
        public bool executeOnStart;
        public List<Command> commandList = new List<Command>();

        public void Execute() { Execute(0, null); }

        /// <summary>
        /// Runs every enabled command in this one call and then calls onComplete, unlike Fungus,
        /// where a block runs as a coroutine and waits for each command to finish before starting
        /// the next.
        /// </summary>
        public void Execute(int commandIndex, Action onComplete)
        {
            for (int i = commandIndex; i < commandList.Count; i++)
                if (commandList[i] != null && commandList[i].enabled) commandList[i].OnEnter();
            if (onComplete != null) onComplete();
        }
    }

    public abstract class Command : MonoBehaviour
    {
        public virtual void OnEnter() { }
    }

    public class Comment : Command
    {
        public string commentText = string.Empty;
    }

    public class InvokeEvent : Command
    {
        public UnityEvent staticEvent = new UnityEvent();

        public override void OnEnter() { staticEvent.Invoke(); }
    }

    public class SetText : Command
    {
        public GameObject targetTextObject;
        public StringData text;

        public override void OnEnter()
        {
            // Writes the raw text to a UI Text only, unlike Fungus, which substitutes variables
            // into it and writes through an adapter for several text components.
            if (targetTextObject != null) targetTextObject.GetComponent<Text>().text = text.Value;
        }
    }

    /// <summary>
    /// Each subclass here sets its target in one step, unlike Fungus, whose iTween commands animate
    /// over a duration.
    /// </summary>
    public class iTweenCommand : Command
    {
        public GameObject _targetObject;
    }

    public class MoveTo : iTweenCommand
    {
        public TransformData toTransform;

        public override void OnEnter()
        {
            if (_targetObject != null && toTransform.Value != null) _targetObject.transform.position = toTransform.Value.position;
        }
    }

    public class RotateTo : iTweenCommand
    {
        public TransformData toTransform;

        public override void OnEnter()
        {
            if (_targetObject != null && toTransform.Value != null) _targetObject.transform.rotation = toTransform.Value.rotation;
        }
    }

    public class ScaleTo : iTweenCommand
    {
        public Vector3Data toScale;

        public override void OnEnter()
        {
            if (_targetObject != null) _targetObject.transform.localScale = toScale.Value;
        }
    }

    public class SetAnimBool : Command
    {
        public Animator _animator;
        public string _parameterName = string.Empty;
        public BooleanData value;

        public override void OnEnter()
        {
            if (_animator != null) _animator.SetBool(_parameterName, value.Value);
        }
    }

    public struct StringData
    {
        public string stringVal;
        public StringData(string v) { stringVal = v; }
        public string Value { get { return stringVal; } set { stringVal = value; } }
    }

    public struct BooleanData
    {
        public bool booleanVal;
        public BooleanData(bool v) { booleanVal = v; }
        public bool Value { get { return booleanVal; } set { booleanVal = value; } }
    }

    public struct TransformData
    {
        public Transform transformVal;
        public TransformData(Transform v) { transformVal = v; }
        public Transform Value { get { return transformVal; } set { transformVal = value; } }
        public static implicit operator TransformData(Transform t) { return new TransformData(t); }
    }

    public struct Vector3Data
    {
        public Vector3 vector3Val;
        public Vector3Data(Vector3 v) { vector3Val = v; }
        public Vector3 Value { get { return vector3Val; } set { vector3Val = value; } }
        public static implicit operator Vector3Data(Vector3 v) { return new Vector3Data(v); }
    }

    public abstract class Variable
    {
        public string key = string.Empty;
    }

    public abstract class VariableBase<T> : Variable
    {
        public T value;
    }

    public class IntegerVariable : VariableBase<int> { }
    public class FloatVariable : VariableBase<float> { }
    public class BooleanVariable : VariableBase<bool> { }
    public class StringVariable : VariableBase<string> { }
}
