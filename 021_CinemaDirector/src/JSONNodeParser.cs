using I2.Loc.SimpleJSON;

/// <summary>
/// Base of the config readers: each Parse* call copies a node's value into the field when the node
/// is present, and leaves the field at its default otherwise.
/// </summary>
public abstract class JSONNodeParser
{
    protected void ParseStringNodeValue(JSONNode aNode, string aName, ref string aValue)
    {
        JSONNode vNode = aNode[aName];
        if (vNode != null)
        {
            aValue = vNode.Value;
        }
    }

    protected void ParseBoolNodeValue(JSONNode aNode, string aName, ref bool aValue)
    {
        JSONNode vNode = aNode[aName];
        if (vNode != null)
        {
            aValue = vNode.AsBool;
        }
    }

    protected void ParseIntNodeValue(JSONNode aNode, string aName, ref int aValue)
    {
        JSONNode vNode = aNode[aName];
        if (vNode != null)
        {
            aValue = vNode.AsInt;
        }
    }

    protected void ParseJSonArrayNodes(JSONNode aNode, string aName, ref JSONArray aValue)
    {
        JSONNode vNode = aNode[aName];
        if (vNode != null)
        {
            aValue = vNode.AsArray;
        }
    }
}
