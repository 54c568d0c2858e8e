/*
 * Mutable record of one bundle: its identity (name, full name, hash, CRC), download URL and size,
 * plus disk, cache and current-version flags.
 */
namespace BelmeZa.CommonInterface.AssetBundleService
{
    public interface IBundleInfo
    {
        uint Crc { get; set; }
        string Url { get; set; }
        string Hash { get; set; }
        string Name { get; set; }
        long Size { get; set; }
        string FullName { get; set; }
        bool IsOnDisk { get; set; }
        bool IsCached { get; set; }
        bool IsPartOfCurrentVersion { get; set; }
        void Destroy();
    }
}
