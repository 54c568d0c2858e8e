/*
 * Picks the platform implementations of IStorageCheck and ICloudBackup once, when the class is
 * first used, and forwards the public storage and backup calls to them. The static constructor
 * calls InitInternal, which goes through every type that ReflectionUtil.IterateTypes reports. A
 * type is used only if it is concrete, implements the interface and carries
 * ImplementationAttribute. The first match for each interface is kept in a static field that all
 * later calls share.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ObreVik.Reflection;
using ObreVik;
using UnityEngine;


namespace ObreVik
{
	public class CurrentDevice
	{
		private static bool mInitialized = false;
		private static IStorageCheck mStorageCheckImpl;
		private static ICloudBackup mCloudBackupImpl;

		static CurrentDevice()
		{
			InitInternal();
		}
		/// <summary>
		/// Calling this forces the static constructor to finish first, so it returns true once the
		/// type scan has completed.
		/// </summary>
		public static bool Init()
		{
			return mInitialized;
		}

		private static void InitInternal()
		{
			if (mInitialized) {
				return;
			}
			// Types that failed to load come with a non-null exception and are skipped, so one
			// broken assembly does not stop the scan.
			ReflectionUtil.IterateTypes((aAssembly, aType, aException) => {
				if (aException != null) {
					return;
				}
				if (IsValidImplementationClass<IStorageCheck>(aType)) {
					InstanciateImplementation(aType, ref mStorageCheckImpl);
				}
				if (IsValidImplementationClass<ICloudBackup>(aType)) {
					InstanciateImplementation(aType, ref mCloudBackupImpl);
				}
			});
			mInitialized = true;
		}

		private static bool IsValidImplementationClass<T>(Type aType)
		{
			// The interface is looked up by T's full name, and the attribute check only asks
			// whether the enumeration yields at least one element.
			return !aType.IsAbstract
				&& aType.GetInterfaceExt(typeof(T).FullName) != null
				&& GetCustomAttributes<ImplementationAttribute>(aType, true).GetEnumerator().MoveNext();
		}

		private static void InstanciateImplementation<T>(Type aType, ref T aObjectImpl) where T: class
		{
			// Only the first matching type wins; each later one just logs a warning naming both
			// types.
			if (aObjectImpl != null) {
				Debug.LogWarning(string.Format("Implementation of '{0}' is not unique. First definition '{1}' will be taken prior to '{2}'", typeof(T).Name, aObjectImpl.GetType().FullName, aType.FullName));
				return;
			}
			// Activator.CreateInstance needs a public parameterless constructor on the
			// implementation type.
			aObjectImpl = Activator.CreateInstance(aType) as T;
		}

		public static long GetStorageFreeSpace()
		{
			return mStorageCheckImpl.GetFreeSpace();
		}

		public static bool HasStorageFreeSpace(long aRequiredSize)
		{
			return mStorageCheckImpl.HasFreeSpace(aRequiredSize);
		}

		public static void ResetNoCloudBackupFlag(string aPath)
		{
			mCloudBackupImpl.ResetNoBackupFlag(aPath);
		}
		public static void SetNoCloudBackupFlag(string aPath)
		{
			mCloudBackupImpl.SetNoBackupFlag(aPath);
		}
		public static string GetMachineName()
		{
			return System.Environment.MachineName;
		}

		private static IEnumerable<T> GetCustomAttributes<T>(Type aType, bool aInherit = true) where T: Attribute
		{
			return aType.GetCustomAttributes(typeof(T), aInherit).Cast<T>();
		}
	}

}
