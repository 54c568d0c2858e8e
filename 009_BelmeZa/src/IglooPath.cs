using System.IO;
using UnityEngine;

namespace BelmeZa
{
   /// <summary>
   /// A path under the project's Assets folder where the framework keeps its generated scripts and
   /// its configuration assets; configs under Resources load through LoadResource.
   /// </summary>
   public class IglooPath
   {
      private const string RESOURCES_FOLDER = "Resources/";

      public static readonly IglooPath SCRIPT = new IglooPath("Igloo/Scripts");
      private static readonly IglooPath RESOURCES = new IglooPath(RESOURCES_FOLDER + "Igloo");
      public static readonly IglooPath SCREEN_MANAGER_LAYER = RESOURCES.Create("LayerSettings.asset");
      public static readonly IglooPath SCREEN_RESOLUTION_CONFIG = RESOURCES.Create("ResolutionIglooConfig.asset");

      private readonly string m_Path;

      public IglooPath(string aPath)
      {
         m_Path = aPath;
      }

      public IglooPath Create(string aRelativePath)
      {
         return new IglooPath(m_Path + "/" + aRelativePath);
      }

      public string FileName()
      {
         return Path.GetFileName(m_Path);
      }

      /// <summary>
      /// The path as Resources.Load takes it: below the Resources folder, without extension.
      /// </summary>
      private string ResourcesPath()
      {
         string lPath = m_Path.Substring(m_Path.IndexOf(RESOURCES_FOLDER) + RESOURCES_FOLDER.Length);
         return Path.ChangeExtension(lPath, null);
      }

      public static T LoadResource<T>(IglooPath aPath) where T : Object
      {
         return Resources.Load<T>(aPath.ResourcesPath());
      }
   }
}
