/*
 * On click, finds the type named in m_Type by reflection and calls its m_Function method on that
 * component of m_Obj, passing this GameObject as the only argument. The method name is matched
 * ignoring case, whether the method is public or not.
 */
using UnityEngine;
using System.Reflection;

public class ScrollListElement : MonoBehaviour {

    public GameObject m_Obj;
    public string m_Type;
    public string m_Function;

    public void OnClick()
    {
        System.Type type = System.Type.GetType(m_Type);;
        MethodInfo method = type.GetMethod(m_Function, BindingFlags.IgnoreCase | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
        
        method.Invoke(m_Obj.GetComponent(type), new object[] { gameObject });
    }
}
