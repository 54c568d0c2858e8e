using BelmeZa.CommonInterface.Common;
using BelmeZa.CommonInterface.RData;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace BelmeZa
{
    public class RDataLauncher : AbstractLauncher<RData>
    {
        /// <summary>
        /// Filled only at the end of preloading, before the loader is created, so the loader sees
        /// all targets.
        /// </summary>
        private readonly List<object> m_Objects = new List<object>();

        protected void OnDestroy()
        {
            base.OnDestroy();

            m_Objects.Clear();
        }


        protected override IDelayedLoader CreateLoader()
        {
            return new DelayedLoader(m_Objects, InstantiateObject, m_ForceDelayed);
        }

        protected override IEnumerator CreatePreLoad()
        {
            return LoadRdatas(m_List); //ATTENTION ce ne pas activer pause pour TEST
        }

        protected override IEnumerator CreatePostLoader()
        {
            return CloseLauncher();
        }

        IEnumerator LoadRdatas(List<RData> aRDatas)
        {
            if (aRDatas == null || aRDatas.Count <= 0)
                yield break;

            // Slots for null or empty RData stay null; the array length must still match the input
            // list.
            Coroutine[] dataToLoad = new Coroutine[aRDatas.Count];

            for (int i = 0; i < aRDatas.Count; i++)
            {
                var curRData = aRDatas[i];

                //On ne verifie pas pour IsLoadable ou HasData
                //car on doit assurer qu'on retourne une coroutinee non null a MultiCoroutine quand meme sinon ca ne fonctionnera pas
                //c'est assez lourd pour un petit defaut de l'environnement.
                if (!RData.IsNullOrEmpty(curRData))
                {
                    dataToLoad[i] = aRDatas[i].Load();
                    //est-ce nessaire qui s'il ne waitforecondes(0) le gars va tout tout attendre.
                    if (m_ForceDelayed)
                        yield return null;
                }
            }

            // Waits until every load started above has finished before any target is queued.
            yield return MultiRoutine.StartCoroutines(this, dataToLoad);

            // Adds the target of every entry, including empty ones; null targets are later skipped
            // by the loader.
            foreach (var cur in aRDatas)
                m_Objects.Add(cur != null ? cur.target : null);
            
        }

        IEnumerator CloseLauncher()
        {
            // Releases the loaded data only after every object has been created and reported.
            foreach (var cur in m_List)
                if (cur != null)
                    cur.Dispose();
            
            yield return null;

            // Removes this component only, not its GameObject, one frame after disposal.
            Destroy(this);
        }

        protected override IDelayedAction[] InstantiateObject(object aPrefab)
        {
            var prefab = aPrefab as Object;
            MyDebug.Log(string.Format("RDataLauncher - instantiating {0}", prefab.name), this);
            var result = base.InstantiateObject(aPrefab);
            MyDebug.Log(string.Format("RDataLauncher - instantiating {0} Complete!", prefab.name), this);
            return result;
        }
    }
}
