/*
 * Tests exercise the ObreVik utility library. They cover file and directory copying with MD5
 * hashing in a temporary folder, the big- and little-endian converters and reader, device storage,
 * reflection and string helpers, a read-only dictionary wrapper, and a DownloadClient run against
 * a loopback HttpListener. The aliases make File and Directory mean the ObreVik.IO types here, so
 * System.IO is written out wherever the framework classes are meant.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using ObreVik;
using ObreVik.IO;
using ObreVik.Net;
using ObreVik.Reflection;
using ObreVik.Text;
using Xunit;
using Directory = ObreVik.IO.Directory;
using File = ObreVik.IO.File;

public class Part020Tests
{
    private static string NewTempFolder()
    {
        // Only builds a path; nothing is created on disk.
        return Path.Combine(Path.GetTempPath(), "part020-" + Guid.NewGuid().ToString("N"));
    }

    [Fact]
    public void FilesDirectoriesAndHashes()
    {
        string root = NewTempFolder();
        string src = Path.Combine(root, "src"), dst = Path.Combine(root, "dst");
        string a = Path.Combine(src, "sub", "a.bin");
        // The "src/sub" folders do not exist yet, so this call also creates them.
        File.CreateAndWriteAllBytes(a, Encoding.ASCII.GetBytes("abc"));
        // The expected value is the lowercase hex MD5 digest of the three ASCII bytes that were
        // written.
        Assert.Equal("900150983cd24fb0d6963f7d28e17f72", MD5Hash.GetHash(a));
        Assert.True(MD5Hash.CompareHashToFile("900150983cd24fb0d6963f7d28e17f72", a));
        // false drops the extension: "a.bin" becomes "a".
        Assert.Equal("a", File.GetFileName(a, false));

        Directory.Copy(src, dst);
        Assert.True(MD5Hash.CompareHashes(a, Path.Combine(dst, "sub", "a.bin")));
        // The copy is recursive, and GetDirectories lists only the direct children of dst.
        Assert.Equal(new[] { Path.Combine(dst, "sub") }, Directory.GetDirectories(dst));
        // No overwrite: a second copy onto the same tree stops with IOException.
        Assert.Throws<IOException>(() => Directory.Copy(src, dst));
        // A missing source throws before the destination is created.
        string other = Path.Combine(root, "other");
        Assert.Throws<DirectoryNotFoundException>(() => Directory.Copy(Path.Combine(root, "none"), other));
        Assert.False(Directory.Exists(other));

        // The root still holds files, and it is removed with them.
        Directory.Delete(root);
        Assert.False(Directory.Exists(root));
    }

    [Fact]
    public void EndianConvertersAndReader()
    {
        byte[] bytes = { 1, 2, 3, 4 };
        // The bytes 1,2,3,4 read as 0x01020304 in big-endian order and as 0x04030201 in
        // little-endian order.
        Assert.Equal(0x01020304u, new BigEndianBitConverter().ToUInt32(bytes, 0));
        Assert.Equal(0x04030201u, new LittleEndianBitConverter().ToUInt32(bytes, 0));
        // 0xFFFE read as a signed 16-bit value is -2.
        Assert.Equal((short)-2, new BigEndianBitConverter().ToInt16(new byte[] { 0xFF, 0xFE }, 0));
        // 0x3FC00000 is the IEEE 754 single-precision pattern for 1.5.
        Assert.Equal(1.5f, new BigEndianBitConverter().ToSingle(new byte[] { 0x3F, 0xC0, 0, 0 }, 0));
        using (var reader = new EndianBinaryReader(new MemoryStream(new byte[] { 2, 1, 0, 0, 0xC0, 0x3F, 7 })))
        {
            // The reader is little-endian: 2,1 gives 0x0102, and the next four bytes give 1.5.
            Assert.Equal(0x0102, reader.ReadUInt16());
            Assert.Equal(1.5f, reader.ReadSingle());
            // Only one byte is left, so a four-byte read throws EndOfStreamException.
            Assert.Throws<EndOfStreamException>(() => reader.ReadUInt32());
        }
    }

    [Fact]
    public void DeviceReflectionAndUtilities()
    {
        Assert.True(CurrentDevice.Init());
        Assert.True(CurrentDevice.GetStorageFreeSpace() > 0);
        Assert.True(CurrentDevice.HasStorageFreeSpace(1));
        // No device has long.MaxValue bytes free, so this check is false.
        Assert.False(CurrentDevice.HasStorageFreeSpace(long.MaxValue));
        CurrentDevice.SetNoCloudBackupFlag("save.dat");
        CurrentDevice.ResetNoCloudBackupFlag("save.dat");

        var types = new List<Type>();
        // Each callback gets the assembly, the type and an exception; the exception is ignored
        // here.
        ReflectionUtil.IterateTypes(typeof(CurrentDevice).Assembly, (aAssembly, aType, aException) => types.Add(aType));
        Assert.Contains(typeof(DesktopStorageCheck), types);
        Assert.Equal(typeof(Part020Tests), ReflectionUtil.FindFirstMatchingType(GetType().Assembly, t => t.Name == "Part020Tests"));
        Assert.NotNull(typeof(DesktopCloudBackup).GetInterfaceExt("ObreVik.ICloudBackup"));
        // The name "int" is accepted as well as a full type name.
        Assert.True(AssemblyDomain.TypeExists("ObreVik.MD5Hash") && AssemblyDomain.TypeExists("int"));
        Assert.False(AssemblyDomain.TypeExists("No.Such.Type"));
        Assert.Equal(System.AppDomain.CurrentDomain.BaseDirectory, ObreVik.Reflection.AppDomain.BaseDirectory());
        CallContextUtils.SetData("part020", 5);
        Assert.Equal(5, CallContextUtils.GetData("part020"));

        var inner = new Dictionary<int, string> { { 1, "a" } };
        var readOnly = new ObreVik.ReadOnlyDictionary<int, string>(inner);
        inner[2] = "b";
        // The wrapper reads through to the live dictionary, so entries added later are visible
        // through it.
        Assert.Equal("b", readOnly[2]);
        Assert.Throws<NotSupportedException>(() => readOnly.Add(3, "c"));

        Assert.Equal(Dns.GetHostName(), NetworkingUtils.GetHostName());
        Assert.False(string.IsNullOrEmpty(NetworkingUtils.GetUserName()));
        Assert.Equal("01:05", StringMaker.Concat("01", ":", "05"));
        Assert.Equal("aa", RegexUtils.CreateRegex("a+").Match("baab").Value);
        Assert.Equal(Environment.GetEnvironmentVariable("PATH"), EnvironmentUtils.GetVariable("PATH"));
    }

    [Fact]
    public void DownloadClient_DownloadsThenRetriesAndReportsError()
    {
        // The same free-port probe: port 0 gets a free port, which is read and released for the
        // HttpListener.
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        string baseUrl = "http://127.0.0.1:" + port + "/";
        var server = new HttpListener();
        server.Prefixes.Add(baseUrl);
        server.Start();
        int failHits = 0;
        new Thread(() =>
        {
            try
            {
                while (true)
                {
                    HttpListenerContext context = server.GetContext();
                    // "/fail" counts each hit and answers 500; every other path gets "hello" with
                    // its content length.
                    if (context.Request.Url.AbsolutePath == "/fail")
                    {
                        Interlocked.Increment(ref failHits);
                        context.Response.StatusCode = 500;
                    }
                    else
                    {
                        byte[] body = Encoding.ASCII.GetBytes("hello");
                        context.Response.ContentLength64 = body.Length;
                        context.Response.OutputStream.Write(body, 0, body.Length);
                    }
                    context.Response.Close();
                }
            }
            catch (Exception) { }
        }) { IsBackground = true }.Start();
        SynchronizationContext previous = SynchronizationContext.Current;
        // The test runs with no synchronization context and restores the previous one in finally.
        SynchronizationContext.SetSynchronizationContext(null);
        string file = Path.Combine(NewTempFolder(), "dl.bin");
        System.IO.Directory.CreateDirectory(Path.GetDirectoryName(file));
        try
        {
            using (var client = new DownloadClient())
            {
                byte[] data = null;
                Exception error = null;
                // An AutoResetEvent resets after each successful wait, so one event serves all
                // three downloads; the 10-second timeout turns a hang into a failure.
                var done = new AutoResetEvent(false);
                client.DownloadDataCompleted += (aData, aError, aCancelled) => { data = aData; error = aError; done.Set(); };
                client.DownloadFileCompleted += (aError, aCancelled) => { error = aError; done.Set(); };

                client.DownloadDataAsync(new Uri(baseUrl + "ok"));
                Assert.True(done.WaitOne(10000));
                Assert.Equal("hello", Encoding.ASCII.GetString(data));

                client.DownloadFileAsync(new Uri(baseUrl + "ok"), file);
                Assert.True(done.WaitOne(10000));
                Assert.Null(error);
                Assert.Equal("hello", System.IO.File.ReadAllText(file));

                // Two retries, then the error is reported with no data.
                client.DownloadDataAsync(new Uri(baseUrl + "fail"));
                Assert.True(done.WaitOne(10000));
                Assert.Null(data);
                Assert.IsType<WebException>(error);
                // Three hits are the first attempt plus two retries; after them, data is null and
                // the error is a WebException.
                Assert.Equal(3, failHits);
            }
        }
        finally
        {
            SynchronizationContext.SetSynchronizationContext(previous);
            server.Stop();
            System.IO.Directory.Delete(Path.GetDirectoryName(file), true);
        }
    }
}
