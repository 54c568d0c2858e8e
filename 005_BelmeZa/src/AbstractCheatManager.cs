/*
 * Finds the static methods and properties marked with CheatAttribute in the assemblies a subclass
 * supplies, filters them, and exposes them through a shortcut-key handler and an instantiated
 * cheat screen. FetchCheatsProject runs the pipeline. GetAttributes collects cheats, validation
 * members and category validations. CheckPropertiesValidity and CheckMethodsValidity drop members
 * whose types are outside m_TypesSupported and bind key codes. LinkMethodValidation then attaches
 * each validation to the cheat with the same category and title. Update polls the bound keys every
 * frame, while ShowCheats hands the categories and currently valid cheats to the IDisplayCheat
 * component on the screen prefab, and a search flag keeps later calls from scanning again.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text;
using BelmeZa.Extension.Dotnet;
using BelmeZa.Logging;
using ObreVik;
using UnityEngine;

namespace BelmeZa
{
    /// <summary>
    /// Subclasses only supply Assemblies; the search, key handling and screen logic all live in
    /// this base.
    /// </summary>
    public abstract class AbstractCheatManager : MonoSingleton<AbstractCheatManager>
    {
        protected static TaggedLogger m_Logger = TaggedLogger.Get(typeof(AbstractCheatManager)+ "");
        /// <summary>
        /// Both modifier keys must be held for a bound cheat key to fire; setting either to None
        /// turns every shortcut off.
        /// </summary>
        public KeyCode m_FirstKey = KeyCode.LeftShift;
        public KeyCode m_SecondKey = KeyCode.A;
        /// <summary>
        /// Prefab instantiated by ShowCheatsScreen; it needs a component implementing
        /// IDisplayCheat, or nothing is displayed.
        /// </summary>
        public GameObject m_Screen;
        /// <summary>
        /// When true, Start fetches cheats at once so key shortcuts work before the screen is ever
        /// opened, since m_KeyMethods is only filled by a fetch.
        /// </summary>
        public bool m_ShortCutOnStart;
        /// <summary>
        /// Set after the first fetch so later ShowCheats or InitShortCut calls reuse the lists
        /// instead of scanning again.
        /// </summary>
        private bool m_CheatsSearched;
        /// <summary>
        /// Cheats kept after filtering; the entries are the same objects held in m_KeyMethods, so
        /// validations linked later also gate the shortcuts.
        /// </summary>
        private readonly List<MethodCheat> m_CheatsMethodAttributes = new List<MethodCheat>();
        /// <summary>
        /// Holds validation members between collection and linking; LinkMethodValidation empties it
        /// afterwards.
        /// </summary>
        private readonly List<MethodCheat> m_CheatsMethodValidation = new List<MethodCheat>();
        /// <summary>
        /// Category and validation-method pairs, handed unchanged to the display.
        /// </summary>
        private readonly List<CategoryCheat> m_CheatCategoryValidation = new List<CategoryCheat>();
        /// <summary>
        /// One cheat per key; CheckMethodsValidity drops a cheat whose key is already taken.
        /// </summary>
        private readonly Dictionary<KeyCode, MethodCheat> m_KeyMethods = new Dictionary<KeyCode, MethodCheat>();
        /// <summary>
        /// Key that last fired a cheat; it blocks a repeat trigger until it is released or another
        /// bound key is held.
        /// </summary>
        private KeyCode m_KeyPressed;
        /// <summary>
        /// Non-null only while a screen with a display component is open; ToggleCheat decides on
        /// it.
        /// </summary>
        protected IDisplayCheat m_Display;
        protected GameObject m_ScreenInstantiate;

        protected abstract List<Assembly> Assemblies { get; }

        protected static TaggedLogger MyDebug
        {
            get { return m_Logger; }
            set { m_Logger = value; }
        }

        protected bool CheatsSearched
        {
            get { return m_CheatsSearched; }
            set { m_CheatsSearched = value; }
        }

        /// <summary>
        /// Method that could be displayed on screen
        /// Method that accomplish the validation will be returned
        /// 
        /// </summary>
        protected List<MethodCheat> MethodsDisplay
        {
            // Each read invokes the validation methods again and returns new MethodCheat copies,
            // which still share the original parameter arrays.
            get { return FilterMethodDisplay(m_CheatsMethodAttributes); }
        }

        /// <summary>
        /// Write-only: storing true triggers a fetch, passing !m_CheatsSearched so the assemblies
        /// are scanned only the first time.
        /// </summary>
        public bool InitShortCut
        {
            set
            {
                m_ShortCutOnStart = value;
                if (m_ShortCutOnStart)
                {
                    FetchCheatsProject(!m_CheatsSearched);
                }
            }
        }

        /// <summary>
        /// Exact types allowed for cheat parameters and property values; matching is by equality,
        /// so a double parameter or an enum property is rejected.
        /// </summary>
        protected static readonly List<Type> m_TypesSupported = new List<Type>(new[]
        {
            typeof(short),
            typeof(ushort),
            typeof(int),
            typeof(uint),
            typeof(long),
            typeof(ulong),
            typeof(float),
            typeof(string),
            typeof(bool)
        });

        /// <summary>
        /// One cheat entry: m_Set is the method to call or the property setter, m_Get the property
        /// getter, and m_Validation a parameterless bool method that decides whether the cheat is
        /// available.
        /// </summary>
        public class MethodCheat
        {
            public CheatAttribute m_Cheat;

            public MethodInfo m_Set;
            public MethodInfo m_Get;
            public MethodInfo m_Validation;

            /// <summary>
            /// Arguments passed to m_Set; it starts as nulls sized to the parameter list unless the
            /// attribute supplies defaults.
            /// </summary>
            public object[] m_ParameterValue;

            /// <summary>
            /// Only the property and copy constructors set a getter, so method cheats report false
            /// here.
            /// </summary>
            public bool IsPropertyCheat
            {
                get { return m_Get != null; }
            }

            public bool HasValidation
            {
                get { return m_Validation != null; }
            }

            public MethodCheat(CheatAttribute aCheat, MethodInfo aMethod, MethodInfo aMethodValidation = null)
            {
                m_Cheat = aCheat;
                var size = aMethod.GetParameters().Length;
                m_ParameterValue = new object[size];
                for (int i = 0; i < size; i++)
                {
                    m_ParameterValue[i] = null;
                }
                m_Set = aMethod;
                m_Get = null;
                m_Validation = aMethodValidation;
                // The attribute's array replaces the null-filled one as a whole, so that same
                // array instance is used for every invocation.
                if (aCheat.DefaultParams != null)
                {
                    m_ParameterValue = aCheat.DefaultParams;
                }
            }

            public MethodCheat(CheatAttribute aCheat,PropertyInfo aProperty, MethodInfo aMethodValidation = null)
            {
                m_Cheat = aCheat;
                // A single slot for the value handed to the setter.
                m_ParameterValue = new object[1];
                m_Set = aProperty.GetSetMethod();
                m_Get = aProperty.GetGetMethod();
                m_Validation = aMethodValidation;

                if (aCheat.DefaultParams != null)
                {
                    m_ParameterValue = aCheat.DefaultParams;
                }
            }

            /// <summary>
            /// FilterMethodDisplay uses this to copy an entry; the parameter array is stored by
            /// reference.
            /// </summary>
            public MethodCheat(CheatAttribute aCheat,MethodInfo aSet,MethodInfo aGet,object[] aParameterValues, MethodInfo aMethodValidation = null)
            {
                m_Cheat = aCheat;
                m_ParameterValue = aParameterValues;
                m_Set = aSet;
                m_Get = aGet;
                m_Validation = aMethodValidation;
            }

            /// <summary>
            /// Replaces any earlier validation, so when several validations share a category and
            /// title, the last one linked wins.
            /// </summary>
            public void AddValidation(MethodInfo aMethodValidation)
            {
                m_Validation = aMethodValidation;
            }
        }

        /// <summary>
        /// A category name with the bool method deciding whether it shows; passed to the display as
        /// it is.
        /// </summary>
        public class CategoryCheat
        {
            public CheatCategory m_Category;

            public MethodInfo m_Validation;

            public bool HasValidation
            {
                get { return m_Validation != null; }
            }

            public CategoryCheat(CheatCategory aCategory, MethodInfo aMethodValidation)
            {
                m_Category = aCategory;
                m_Validation = aMethodValidation;
            }

            public void AddValidation(MethodInfo aMethodValidation)
            {
                m_Validation = aMethodValidation;
            }
        }

        protected override void Init()
        {
        }

        /// <summary>
        /// Routes the inspector flag through the InitShortCut setter so the fetch happens at start
        /// when the flag is set.
        /// </summary>
        protected virtual void Start()
        {
            InitShortCut = m_ShortCutOnStart;
        }

        protected virtual void Update()
        {
            CheckKeyInput();
        }

        private void CheckKeyInput()
        {
            // Nothing to do when no key is bound or either modifier is None.
            if (m_KeyMethods.Count <= 0 || m_FirstKey == KeyCode.None || m_SecondKey == KeyCode.None)
                return;

            foreach (var key in m_KeyMethods.Keys)
            {
                // Releases the latch when a different bound key is held or the latched key was let
                // go; after firing F1, for example, holding F1 does nothing more until it is
                // released.
                if ((m_KeyPressed != key && Input.GetKey(key)) || (m_KeyPressed == key && !Input.GetKey(key)))
                    m_KeyPressed = KeyCode.None;

                // GetKeyDown is true only on the frame the key goes down, and the latch stops a
                // second trigger from the same press.
                if (m_KeyPressed == KeyCode.None && Input.GetKey(m_FirstKey) && Input.GetKey(m_SecondKey) &&
                    Input.GetKeyDown(key))
                {
                    m_KeyPressed = key;
                    // Validation is invoked as a static method with no target and no arguments,
                    // and its result is cast to bool.
                    if (m_KeyMethods[key].m_Validation == null ||
                        (bool)m_KeyMethods[key].m_Validation.Invoke(null, null))
                    {
                        if (m_KeyMethods[key].IsPropertyCheat)
                        {
                            // Only bool property cheats reach the key map; the current value is
                            // read and its negation written, so false becomes true and the next
                            // press sets it back.
                            if (m_KeyMethods[key].m_Get.ReturnType == typeof(bool))
                            {
                                var value = (bool)m_KeyMethods[key].m_Get.Invoke(null, null);
                                m_KeyMethods[key].m_Set.Invoke(null, new object[] { !value });
                            }
                        }
                        else
                        {
                            // Called with the cheat's parameter values (its defaults, if any).
                            m_KeyMethods[key].m_Set.Invoke(null, m_KeyMethods[key].m_ParameterValue);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// This method is a call to all cheat attribute
        /// it searches cheat marked methods into assembly
        /// Instantiate cheat screen attached and call "SetContent" on it
        /// Display cheat screen
        /// </summary>
        public virtual void ShowCheats()
        {
            // Scans only if no search has run yet, then builds the screen.
            FetchCheatsProject(!CheatsSearched);
            ShowCheatsScreen();
        }


        protected virtual void ShowCheatsScreen()
        {
            // Only one screen instance exists at a time; calling again while one is alive does
            // nothing.
            if (m_Screen != null && m_ScreenInstantiate == null)
            {
                m_ScreenInstantiate = Instantiate(m_Screen) as GameObject;
                // The component is looked up by the interface type, so any script implementing
                // IDisplayCheat on the instantiated object works.
                m_Display = m_ScreenInstantiate.GetComponent(typeof(IDisplayCheat)) as IDisplayCheat;

                if (m_Display != null)
                {
                    // The display receives the validation-filtered list as it stands at this
                    // moment; later validation changes need the screen reopened.
                    m_Display.SetCategories(m_CheatCategoryValidation);
                    m_Display.SetContent(MethodsDisplay);
                    m_Display.ShowContent();
                }
                else
                {
                    MyDebug.LogError("Add a script that implements IDisplayCheat on your screen");
                }
            }
        }

        /// <summary>
        /// The instance is destroyed only when a display was found; clearing m_Display marks the
        /// screen as closed for ToggleCheat.
        /// </summary>
        public virtual void HideCheats()
        {
            if (m_Display != null)
            {
                m_Display.HideContent();
                m_Display = null;
                Destroy(m_ScreenInstantiate);
            }
        }

        /// <summary>
        /// Hide or show the content of plugin
        /// </summary>
        public virtual void ToggleCheat()
        {
            // A non-null m_Display is taken to mean that the screen is open.
            if (m_Display != null)
            {
                HideCheats();
            }
            else
            {
                ShowCheats();
            }
        }

        protected void FetchCheatsProject(bool aSearchAttribute)
        {
            // This only warns: the fetch still runs and cheats can still appear on screen, but
            // CheckKeyInput ignores every key.
            if (m_FirstKey == KeyCode.None || m_SecondKey == KeyCode.None)
                MyDebug.LogWarning(
                    "Short cut is disabled because first and second key defined on cheatManager prefab should be set with a value different from NONE.");

            if (aSearchAttribute)
            {
                // Order matters: properties are type-checked first, then methods are checked and
                // keys bound, and only then are validations linked, so they attach to entries that
                // survived filtering and to the objects in the key map.
                GetAttributes(Assemblies, m_CheatsMethodAttributes, m_CheatsMethodValidation, m_CheatCategoryValidation);
                //Remove properties that are invalid
                CheckPropertiesValidity(m_CheatsMethodAttributes);
                //Remove methods with invalid parameter
                CheckMethodsValidity(m_CheatsMethodAttributes, m_KeyMethods);
                //organize matching method attribute and method validation
                LinkMethodValidation(m_CheatsMethodAttributes, m_CheatsMethodValidation);
                CheatsSearched = true;
            }
        }

        /// <summary>
        /// Assign to each method cheat his validation method
        /// </summary>
        /// <param name="aCheatsMethod">Methods cheat</param>
        /// <param name="aCheatsMethodValidation">matching validation methods</param>
        private void LinkMethodValidation(List<MethodCheat> aCheatsMethod, List<MethodCheat> aCheatsMethodValidation)
        {
            foreach (var validation in aCheatsMethodValidation)
            {
                // A validation matches only when both Category and Title are equal; validations
                // with no match are dropped by the Clear below.
                var index = aCheatsMethod.FindIndex(x => validation.m_Cheat.Category == x.m_Cheat.Category && validation.m_Cheat.Title == x.m_Cheat.Title);

                // Property validations contribute their getter, method validations the method
                // itself, which the method constructor stored in m_Set.
                if(index >= 0)
                    aCheatsMethod[index].AddValidation(validation.IsPropertyCheat ? validation.m_Get : validation.m_Set);
            }
            aCheatsMethodValidation.Clear();
        }

        private static void GetAttributes(List<Assembly> aAssemblies,List<MethodCheat> aCheatsMethod,List<MethodCheat> aCheatsMethodValidation, List<CategoryCheat> aCheatCategories)
        {
            // Only the cheat list is reset here; the validation and category lists are appended
            // to.
            aCheatsMethod.Clear();

            foreach (var assembly in aAssemblies)
            {
                ReflectionUtil.IterateTypes(assembly,
                    delegate(Assembly aTypeAssembly, Type aType, Exception aLoaderException)
                    {
                        // The callback gets either a type to inspect or, when a type can't be
                        // loaded, the loader exception, which is only logged.
                        if (aType != null)
                        {
                            GetProperties(aType, aCheatsMethod, aCheatsMethodValidation);
                            GetMethodes(aType, aCheatsMethod, aCheatsMethodValidation, aCheatCategories);
                        }
                        else if (aLoaderException != null)
                        {
                            MyDebug.LogWarning("Assembly : " + aTypeAssembly.FullName + " can't include a type in search of cheat attributes. Error: " + aLoaderException.Message);
                        }
                    });
            }
        }

        /// <summary>
        /// Each CheatAttribute on a property becomes a cheat or a validation entry; since the
        /// attribute allows multiples, one property can yield several.
        /// </summary>
        private static void GetProperties(Type aType, List<MethodCheat> aCheatsMethod, List<MethodCheat> aCheatsMethodValidation)
        {
            //Create method cheat with property and property validation
            var properties = aType.GetStaticPropertiesExt();

            foreach (var property in properties)
            {
                var curCheatAttributes = property.GetCustomAttributesExt<CheatAttribute>(true);

                foreach (var curCheatAttribute in curCheatAttributes)
                {
                    // Check if this cheat is not a validation ( should be on methods )
                    if (!curCheatAttribute.Validation)
                    {
                        // A property cheat needs both accessors, because the key shortcut reads
                        // the value and then writes it back.
                        if (property.GetGetMethod() == null || property.GetSetMethod() == null)
                        {
                            MyDebug.LogWarning(string.Format("Property [ {0} ] invalid for cheat, you must define get and set method.", property.Name));
                        }
                        else
                        {
                            aCheatsMethod.Add(new MethodCheat(curCheatAttribute, property));
                        }
                    }
                    else if (property.PropertyType != typeof(bool) || property.GetGetMethod() == null)
                    {
                        // A validation property must be bool with a getter; no setter is required.
                        MyDebug.LogWarning(string.Format("Property [ {0} ] can't have argument isValidation -> true, only methode can be use for validate an attribute.", property.Name));
                    }
                    else
                    {
                        // Stored with the property constructor, so linking later takes its getter.
                        aCheatsMethodValidation.Add(new MethodCheat(curCheatAttribute, property));
                    }

                }
            }
        }

        /// <summary>
        /// Non-validation cheats are accepted here whatever their parameters; their types are
        /// checked later in CheckMethodsValidity.
        /// </summary>
        private static void GetMethodes(Type aType, List<MethodCheat> aCheatsMethod, List<MethodCheat> aCheatsMethodValidation, List<CategoryCheat> aCheatCategoryValidation)
        {
            var methods = aType.GetStaticMethodsExt();

            //Create method cheat with method and method validation
            //Create screen category with method category and it's validation
            foreach (var method in methods)
            {
                var curCheatAttributes = method.GetCustomAttributesExt<CheatAttribute>(true);
                var curCategoryAttributes = method.GetCustomAttributesExt<CheatCategory>(true);

                foreach (var curCheatAttribute in curCheatAttributes)
                {
                    // Check if this cheat is not a validation ( should be on methods )
                    if (!curCheatAttribute.Validation)
                    {
                        aCheatsMethod.Add(new MethodCheat(curCheatAttribute, method));
                    }
                    else if (method.ReturnType == typeof(bool) && method.GetParameters().Length == 0)
                    {
                        //Cannot be used on methods with params --> on method validation
                        aCheatsMethodValidation.Add(new MethodCheat(curCheatAttribute, method));
                    }
                    else
                    {
                        MyDebug.LogWarning(string.Format("Method validation [ {0} ] must return a boolen and not contain param.", method.Name));
                    }
                }

                foreach (var cheatCategory in curCategoryAttributes)
                {
                    // Each CheatCategory on a method is kept only if that method can serve as its
                    // validation, returning bool and taking no parameters.
                    if (method.ReturnType == typeof(bool) && method.GetParameters().Length == 0)
                    {
                        aCheatCategoryValidation.Add(new CategoryCheat(cheatCategory, method));
                    }
                    else
                    {
                        MyDebug.LogWarning(string.Format("Category validation [ {0} ] must return a boolen and not have arguments.", method.Name));
                    }
                }
            }
        }

        private void CheckPropertiesValidity(List<MethodCheat> aProperties)
        {
            // Walks backwards so RemoveAt doesn't shift entries not yet visited; method cheats are
            // left for CheckMethodsValidity.
            for (var i = aProperties.Count - 1; i >= 0; i--)
            {
                var curProperty = aProperties[i];

                if (curProperty.IsPropertyCheat)
                {
                    if (!PropertyCheatValidity(curProperty))
                    {
                        aProperties.RemoveAt(i);
                    }
                }
            }
        }

        /// <summary>
        /// Validation of property cheat. 
        /// If the property is supported by plugin
        /// The validation by default is used on properties.
        /// Can be implemented and let base to do custom validation.
        /// </summary>
        /// <param name="aPropertyCheat">information on the cheat</param>
        /// <returns>Return true if it's a valid property</returns>
        protected virtual bool PropertyCheatValidity(MethodCheat aPropertyCheat)
        {
            // Only the getter's return type is checked against m_TypesSupported; an override can
            // add rules and call base.
            var getter = aPropertyCheat.m_Get;

            if (!ParameterIsTypeOf(getter.ReturnType))
            {
                MyDebug.LogWarning(string.Concat(getter.Name, " has type invalid ", getter.ReturnType, ", int, float or string can be supported"));
                return false;    
            }

            return true;
        }

        private List<MethodCheat> FilterMethodDisplay(List<MethodCheat> aMethodCheat)
        {
            // Entries whose validation returns false are left out of this snapshot but stay in the
            // stored list.
            var result = new List<MethodCheat>(aMethodCheat.Count);

            foreach (var meth in aMethodCheat)
            {
                if (meth.m_Validation == null || (bool)meth.m_Validation.Invoke(null, null))
                {
                    result.Add(new MethodCheat(meth.m_Cheat, meth.m_Set, meth.m_Get, meth.m_ParameterValue, meth.m_Validation));
                }
            }

            return result;
        }

        /// <summary>
        /// We have to check the parameter type to ensure that it could be displayed on the canvas
        /// </summary>
        /// <param name="aMethods"></param>
        private void CheckMethodsValidity(List<MethodCheat> aMethods, Dictionary<KeyCode, MethodCheat> aKeysMethod)
        {
            // Walks backwards like CheckPropertiesValidity. Method cheats and bool property cheats
            // get their setter parameters checked; non-bool property cheats, already type-checked,
            // pass through with no key binding.
            for (var i = aMethods.Count - 1; i >= 0; i--)
            {
                var curMethod = aMethods[i];
                if (!curMethod.IsPropertyCheat || curMethod.m_Get.ReturnType == typeof(bool))
                {
                    if (!ParamMethodCheatValidity(curMethod))
                    {
                        aMethods.RemoveAt(i);
                        continue;
                    }

                    // Only cheats declared with the CheatKeyCodeAttribute subtype carry a key.
                    var keyCodeAttribute = aMethods[i].m_Cheat as CheatKeyCodeAttribute;

                    if (keyCodeAttribute != null)
                    {
                        var key = keyCodeAttribute.Key;

                        // Keys bind only to setters with zero or one parameter, and a bool
                        // property setter has exactly one; a key press then uses the stored
                        // parameter values.
                        if (key != KeyCode.None && curMethod.m_Set.GetParameters().Length <= 1)
                        {
                            // Since the list is walked backwards, the later entry keeps the key
                            // and the earlier one is removed from the cheat list entirely, not
                            // just unbound.
                            if (aKeysMethod.ContainsKey(key))
                            {
                                MyDebug.LogWarning(key +
                                          " already use for another cheat. " + curMethod.m_Set.Name +
                                          " is removed from cheat, assigned another KEYCode ");
                                aMethods.RemoveAt(i);
                            }
                            else
                            {
                                // The same object as in the list is stored, so a later
                                // AddValidation also reaches the shortcut.
                                aKeysMethod.Add(key, aMethods[i]);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Checks each parameter of m_Set; on failure the warning names every supported type.
        /// </summary>
        protected virtual bool ParamMethodCheatValidity(MethodCheat aMethodCheat)
        {
            var method = aMethodCheat.m_Set;
            var parameters = method.GetParameters();
            if (!ValidationParameter(parameters))
            {
                var buffer = new StringBuilder();
                buffer.Append(method.Name);
                buffer.Append(" has invalid parameter.");

                for (int i = 0; i < m_TypesSupported.Count; i++)
                {
                    buffer.Append(m_TypesSupported[i]);
                    buffer.Append(", ");
                }

                buffer.Append("can't be supported. Maximum of four parameters.");

                MyDebug.LogWarning(buffer.ToString());

                return false;
            }

            return true;
        }

        protected virtual bool ValidationParameter(ParameterInfo[] aParameters)
        {
            bool result = true;

            // An empty parameter list passes, so parameterless cheats are valid; the loop stops at
            // the first unsupported parameter.
            foreach (var param in aParameters)
            {
                if (!ParameterIsTypeOf(param.ParameterType))
                {
                    result = false;
                    break;
                }
            }
            return result;
        }

        protected virtual bool ParameterIsTypeOf(Type aType)
        {
            bool result = false;

            // Exact Type equality: a nullable or derived type doesn't match, so int? is rejected
            // although int is listed.
            foreach (var type in m_TypesSupported)
            {
                if (type == aType) result = true;
            }

            return result;
        }
    }
}
