public class EventCommand_ControlVariables : EventCommand
{
    public enum CalculationType
    {
        Set = 0,
        Add = 1,
        Sub = 2,
        Mul = 3,
        Div = 4,
        Mod = 5
    }

    public enum VariableOperandType
    {
        Constant = 0,
        Variable = 1,
        Random = 2,
        Item = 3,
        Difficulty = 4
    }

    public bool variableType; //0:int, 1:float
    public bool controlType; //0:single, 1:consecutive

    public int variableId; //single
    public int minVariableId; //consecutive
    public int maxVariableId; //consecutive

    public EventCommand_ControlVariables.CalculationType calcType;
    public EventCommand_ControlVariables.VariableOperandType operandType;
    public int constantValueInt;
    public float constantValueFloat;
    public int variableValueId;
    public int randomMinValueInt;
    public int randomMaxValueInt;
    public float randomMinValueFloat;
    public float randomMaxValueFloat;

    public bool isSystemVariable;

    //***************************************************************************
    //*
    //***************************************************************************
    public override System.Collections.IEnumerator ExecuteEventCommand()
    {
        if(controlType == false) //single
        {
            if(isSystemVariable == true)
            {
                ControlSystemVariable(variableId);
            }
            else
            {
                ControlVariable(variableType, variableId);
            }
        }
        else //consecutive
        {
            if(minVariableId <= maxVariableId)
            {
                for(int index = minVariableId; index <= maxVariableId; index++)
                {
                    if(isSystemVariable == true)
                    {
                        ControlSystemVariable(index);
                    }
                    else
                    {
                        ControlVariable(variableType, id: index);
                    }
                }
            }
            else
            {
                for(int index = maxVariableId; index <= minVariableId; index++)
                {
                    if(isSystemVariable == true)
                    {
                        ControlSystemVariable(index);
                    }
                    else
                    {
                        ControlVariable(variableType, id: index);
                    }
                }
            }
        }

        if(isSystemVariable == true)
        {
            SingletonMonoBehaviour<TemporaryData>.Instance.m_isUpdateSystemData = true;
        }

        yield break;
    }

    //***************************************************************************
    //*
    //***************************************************************************
    private void ControlVariable(bool type, int id)
    {
        PlayerData playerData = SingletonMonoBehaviour<PlayerData>.Instance;

        if(type == false) //int
        {
            int operandValue = 0;

            switch(operandType)
            {
            case EventCommand_ControlVariables.VariableOperandType.Constant:
                operandValue = constantValueInt;
                break;
            case EventCommand_ControlVariables.VariableOperandType.Variable:
                operandValue = playerData.m_variables_int[variableValueId];
                break;
            case EventCommand_ControlVariables.VariableOperandType.Random:
                if(randomMinValueInt <= randomMaxValueInt)
                {
                    operandValue = UnityEngine.Random.Range(randomMinValueInt, randomMaxValueInt + 1);
                }
                else
                {
                    operandValue = UnityEngine.Random.Range(randomMaxValueInt, randomMinValueInt + 1);
                }
                break;
            case EventCommand_ControlVariables.VariableOperandType.Item:
                operandValue = 0;

                foreach(DataTable.KeyAndValue itemData in playerData.m_items)
                {
                    if(itemData.Key == variableValueId)
                    {
                        operandValue = itemData.Value;
                        break;
                    }
                }
                break;
            case EventCommand_ControlVariables.VariableOperandType.Difficulty:
                operandValue = (int)playerData.m_difficulty;
                break;
            }

            switch(calcType)
            {
            case EventCommand_ControlVariables.CalculationType.Set:
                playerData.m_variables_int[id] = operandValue;
                break;
            case EventCommand_ControlVariables.CalculationType.Add:
                playerData.m_variables_int[id] += operandValue;
                break;
            case EventCommand_ControlVariables.CalculationType.Sub:
                playerData.m_variables_int[id] -= operandValue;
                break;
            case EventCommand_ControlVariables.CalculationType.Mul:
                playerData.m_variables_int[id] *= operandValue;
                break;
            case EventCommand_ControlVariables.CalculationType.Div:
                playerData.m_variables_int[id] /= operandValue;
                break;
            case EventCommand_ControlVariables.CalculationType.Mod:
                playerData.m_variables_int[id] %= operandValue;
                break;
            }
        }
        else //float
        {
            float operandValue = 0f;

            switch(operandType)
            {
            case EventCommand_ControlVariables.VariableOperandType.Constant:
                operandValue = constantValueFloat;
                break;
            case EventCommand_ControlVariables.VariableOperandType.Variable:
                operandValue = playerData.m_variables_float[variableValueId];
                break;
            case EventCommand_ControlVariables.VariableOperandType.Random:
                if(randomMinValueFloat <= randomMaxValueFloat)
                {
                    operandValue = UnityEngine.Random.Range(randomMinValueFloat, randomMaxValueFloat);
                }
                else
                {
                    operandValue = UnityEngine.Random.Range(randomMaxValueFloat, randomMinValueFloat);
                }
                break;
            case EventCommand_ControlVariables.VariableOperandType.Item:
                operandValue = 0f;

                foreach(DataTable.KeyAndValue itemData in playerData.m_items)
                {
                    if(itemData.Key == variableValueId)
                    {
                        operandValue = itemData.Value;
                        break;
                    }
                }
                break;
            case EventCommand_ControlVariables.VariableOperandType.Difficulty:
                operandValue = (int)playerData.m_difficulty;
                break;
            }

            switch(calcType)
            {
            case EventCommand_ControlVariables.CalculationType.Set:
                playerData.m_variables_float[id] = operandValue;
                break;
            case EventCommand_ControlVariables.CalculationType.Add:
                playerData.m_variables_float[id] += operandValue;
                break;
            case EventCommand_ControlVariables.CalculationType.Sub:
                playerData.m_variables_float[id] -= operandValue;
                break;
            case EventCommand_ControlVariables.CalculationType.Mul:
                playerData.m_variables_float[id] *= operandValue;
                break;
            case EventCommand_ControlVariables.CalculationType.Div:
                playerData.m_variables_float[id] /= operandValue;
                break;
            case EventCommand_ControlVariables.CalculationType.Mod:
                playerData.m_variables_float[id] %= operandValue;
                break;
            }
        }
    }

    //***************************************************************************
    //*
    //***************************************************************************
    private void ControlSystemVariable(int id)
    {
        SystemData systemData = SingletonMonoBehaviour<SystemData>.Instance;
        PlayerData playerData = SingletonMonoBehaviour<PlayerData>.Instance;

        int operandValue = 0;

        switch(operandType)
        {
        case EventCommand_ControlVariables.VariableOperandType.Constant:
            operandValue = constantValueInt;
            break;
        case EventCommand_ControlVariables.VariableOperandType.Variable:
            operandValue = playerData.m_variables_int[variableValueId];
            break;
        case EventCommand_ControlVariables.VariableOperandType.Random:
            if(randomMinValueInt <= randomMaxValueInt)
            {
                operandValue = UnityEngine.Random.Range(randomMinValueInt, randomMaxValueInt + 1);
            }
            else
            {
                operandValue = UnityEngine.Random.Range(randomMaxValueInt, randomMinValueInt + 1);
            }
            break;
        case EventCommand_ControlVariables.VariableOperandType.Item:
            operandValue = 0;

            foreach(DataTable.KeyAndValue itemData in playerData.m_items)
            {
                if(itemData.Key == variableValueId)
                {
                    operandValue = itemData.Value;
                    break;
                }
            }
            break;
        case EventCommand_ControlVariables.VariableOperandType.Difficulty:
            operandValue = (int)playerData.m_difficulty;
            break;
        }

        switch(calcType)
        {
        case EventCommand_ControlVariables.CalculationType.Set:
            systemData.m_variables[id] = operandValue;
            break;
        case EventCommand_ControlVariables.CalculationType.Add:
            systemData.m_variables[id] += operandValue;
            break;
        case EventCommand_ControlVariables.CalculationType.Sub:
            systemData.m_variables[id] -= operandValue;
            break;
        case EventCommand_ControlVariables.CalculationType.Mul:
            systemData.m_variables[id] *= operandValue;
            break;
        case EventCommand_ControlVariables.CalculationType.Div:
            systemData.m_variables[id] /= operandValue;
            break;
        case EventCommand_ControlVariables.CalculationType.Mod:
            systemData.m_variables[id] %= operandValue;
            break;
        }
    }
}
