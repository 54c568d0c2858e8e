using UnityEngine;

#if UNITY_EDITOR
using UnityEditor;
#endif
    
public class UniqueIdentifierAttribute : PropertyAttribute
{
    public UniqueIdentifierAttribute() 
    {
    }

#if UNITY_EDITOR

	[CustomPropertyDrawer ( typeof(UniqueIdentifierAttribute) )]
    class UniqueIdentifierDrawer : PropertyDrawer
    {
        public override void OnGUI (Rect position, SerializedProperty property, GUIContent label) 
        {
            if (property.stringValue == "") 
            {
                property.stringValue = System.Guid.NewGuid().ToString();
                property.serializedObject.ApplyModifiedProperties();
            }
            
            EditorGUI.PropertyField(position, property, label);
        }
    }
#endif
}
