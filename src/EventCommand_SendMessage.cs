/*
 * Sends a named Unity message to a target object, either with no argument or with one argument
 * chosen by valueType. That argument is a fixed inspector value, or a switch or variable read from
 * the PlayerData singleton when the command runs. The target may be replaced at Start by an object
 * found by tag. Because of DontRequireReceiver, a target with no matching method is not an error.
 */
using UnityEngine;
using System.Collections;

public class EventCommand_SendMessage : EventCommand
{
    public enum SendMessageValueType
    {
        None,
        VT_Int,
        VT_Float,
        VT_String,
        VT_GameObject,
        VT_Bool,
        VT_Switch,
        VT_VariableInt,
        VT_VariableFloat
    }

    public bool useTag;
    public string tagName;
    public GameObject targetObject;
    public string message;
    public SendMessageValueType valueType;
    public int intValue;
    public float floatValue;
    public string stringValue;
    public GameObject gameObjectValue;
    public bool boolValue;
    public int paramId;

    //***************************************************************************
    //*
    //***************************************************************************
    private void Start()
    {
        // The tag is resolved once at Start; if no object has the tag, the assigned targetObject
        // stays.
        if(useTag == true)
        {
            GameObject _targetObject = GameObject.FindWithTag(tagName);
            if(_targetObject != null)
            {
                targetObject = _targetObject;
            }
        }
    }

    public override System.Collections.IEnumerator ExecuteEventCommand()
    {
        // With no target, nothing is sent.
        if(targetObject != null)
        {
            // Each case passes only its matching value field and ignores the others; for example,
            // VT_Int sends intValue even if stringValue is set.
            switch(valueType)
            {
                case SendMessageValueType.None:
                {
                    targetObject.SendMessage(message, SendMessageOptions.DontRequireReceiver);
                    break;
                }

                case SendMessageValueType.VT_Int:
                {
                    targetObject.SendMessage(message, intValue, SendMessageOptions.DontRequireReceiver);
                    break;
                }

                case SendMessageValueType.VT_Float:
                {
                    targetObject.SendMessage(message, floatValue, SendMessageOptions.DontRequireReceiver);
                    break;
                }

                case SendMessageValueType.VT_String:
                {
                    targetObject.SendMessage(message, stringValue, SendMessageOptions.DontRequireReceiver);
                    break;
                }

                case SendMessageValueType.VT_GameObject:
                {
                    targetObject.SendMessage(message, gameObjectValue, SendMessageOptions.DontRequireReceiver);
                    break;
                }

                case SendMessageValueType.VT_Bool:
                {
                    targetObject.SendMessage(message, boolValue, SendMessageOptions.DontRequireReceiver);
                    break;
                }

                // These cases read live saved data, so the value sent is whatever the switch or
                // variable holds when the command runs; paramId must be a valid index into the
                // chosen collection.
                case SendMessageValueType.VT_Switch:
                {
                    // playerData is declared inside each case's own braces, because switch
                    // sections share one scope and the same name could not be declared twice.
                    PlayerData playerData = SingletonMonoBehaviour<PlayerData>.Instance;

                    targetObject.SendMessage(message, playerData.m_switches[paramId], SendMessageOptions.DontRequireReceiver);
                    break;
                }

                case SendMessageValueType.VT_VariableInt:
                {
                    PlayerData playerData = SingletonMonoBehaviour<PlayerData>.Instance;

                    // paramId indexes m_variables_int here and m_variables_float below, so one id
                    // names different entries in each.
                    targetObject.SendMessage(message, playerData.m_variables_int[paramId], SendMessageOptions.DontRequireReceiver);
                    break;
                }

                case SendMessageValueType.VT_VariableFloat:
                {
                    PlayerData playerData = SingletonMonoBehaviour<PlayerData>.Instance;

                    targetObject.SendMessage(message, playerData.m_variables_float[paramId], SendMessageOptions.DontRequireReceiver);
                    break;
                }
            }
        }

        yield break;
    }
}
