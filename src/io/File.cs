/*
 * Static file helpers that serialize Write, Read, Delete and IsFileLocked across threads and
 * processes with a named global mutex. The mutex name is built from the lower-cased file name, not
 * its directory, plus .file.mutex, so paths that share a file name share one lock. Copy, Move and
 * Rotate act on the file system without that mutex. Most async methods run the synchronous version
 * via Task.Run, while the byte WriteAsync yields once and then runs inline. Errors are caught and
 * reported as false, null or default(T). ConfigWrite and ConfigRead keep one serialized object per
 * type in <type name>.acfg in the current directory.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;

namespace com.galnotia.sw.core.system.io
{
    public class File : BaseClass
    {
        /// <summary>
        /// Suffix of the named mutex; with the Global\ prefix the name is visible to every session
        /// on the machine.
        /// </summary>
        private const string EXT_MUTEX = ".file.mutex";

        public File()
        {
            try
            {

            }
            catch (Exception)
            {

            }
            finally
            {

            }
        }

        #region File         
        /// <summary>
        /// Reports whether another handle holds the file: it takes the file's mutex, then tries an
        /// exclusive read-write open and closes it at once. A successful open means unlocked
        /// (false). An IOException whose HRESULT has low 16 bits of 32 or 33 means locked; for
        /// example, 0x80070020 &amp; 0xFFFF = 32. Any other IOException, such as a missing file,
        /// falls through to false, as does an empty name.
        /// </summary>
        public static bool IsFileLocked(string FileName)
        {
            Mutex Mutex = null;
            FileInfo FileInfo = null;
            try
            {
                if (String.IsNullOrEmpty(FileName) == true) throw new Exception("No file name was supplied");
                FileInfo = new FileInfo(FileName);
                if (FileInfo == null) throw new Exception("File does not exists");
                try
                {
                    // OpenExisting throws when no process has made the mutex yet; the catch then
                    // creates or opens it without taking ownership, so the WaitOne below is what
                    // acquires it. Every locking method here follows this pattern.
                    Mutex = Mutex.OpenExisting(@"Global\" + FileInfo.Name.ToLower() + File.EXT_MUTEX);
                }
                catch (Exception)
                {
                    Mutex = new Mutex(false, @"Global\" + FileInfo.Name.ToLower() + File.EXT_MUTEX);
                }
                // WaitOne with no timeout blocks until the mutex is free, so a write in another
                // process delays this check.
                if (Mutex.WaitOne() == true)
                {
                    try
                    {
                        // With FileShare.None the open fails while any other handle is open on the
                        // file; the empty using closes it immediately.
                        using (FileStream FileStream = new FileStream(FileInfo.FullName, FileMode.Open, FileAccess.ReadWrite, FileShare.None)) { }
                        return false;
                    }
                    catch (IOException IOException)
                    {
                        int ErrorCode = Marshal.GetHRForException(IOException) & ((1 << 16) - 1);
                        if ((ErrorCode == 32) || (ErrorCode == 33))
                        {
                            // SHARING VIOLATION or LOCK VIOLATION - USED BY ANOTHER PROCESS
                            return true;
                        }
                    }
                }
                return false;
            }
            catch (Exception)
            {
                return false;
            }
            finally
            {
                if (Mutex != null)
                {
                    Mutex.ReleaseMutex();
                    Mutex.Dispose();
                }
                Mutex = null;
                FileInfo = null;
            }
        }
        /// <summary>
        /// Runs the blocking check, mutex wait included, on a thread-pool thread.
        /// </summary>
        public static async Task<bool> IsFileLockedAsync(string FileName)
        {
            return await Task.Run(() => IsFileLocked(FileName));
        }

        /// <summary>
        /// Encodes the text as UTF-8 unless an encoding is given, then delegates; an empty string
        /// gives zero bytes, which the byte overload rejects with false.
        /// </summary>
        public static bool Write(string FileName, string Content, bool Append = false, Encoding Encoding = null, bool Overwrite = true)
        {
            return com.galnotia.sw.core.system.io.File.Write(FileName, (Encoding == null) ? System.Text.Encoding.UTF8.GetBytes(Content) : Encoding.GetBytes(Content), Append, Overwrite);
        }
        /// <summary>
        /// Writes the whole buffer under the file's mutex. With Append false the stream opens with
        /// FileMode.Create, which truncates, so Overwrite only decides whether an existing file is
        /// deleted first. With Append true the bytes go after the current end and nothing is
        /// deleted. Returns false for an empty name, null or empty content, or an I/O error, and
        /// true once the buffer is flushed.
        /// </summary>
        public static bool Write(string FileName, Byte[] Content, bool Append = false, bool Overwrite = true)
        {
            Mutex Mutex = null;
            FileInfo FileInfo = null;
            try
            {
                if (string.IsNullOrEmpty(FileName) == true || Content == null || Content.LongLength < 1) throw new Exception("No file name or content was supplied");
                FileInfo = new FileInfo(FileName);
                if (FileInfo == null) throw new Exception("FileName does not match valid conventions");
                if (Overwrite == true && Append == false) if (System.IO.File.Exists(FileInfo.FullName)) System.IO.File.Delete(FileInfo.FullName);
                try
                {
                    Mutex = Mutex.OpenExisting(@"Global\" + FileInfo.Name.ToLower() + File.EXT_MUTEX);
                }
                catch (Exception)
                {
                    Mutex = new Mutex(false, @"Global\" + FileInfo.Name.ToLower() + File.EXT_MUTEX);
                }
                if (Mutex.WaitOne() == true)
                {
                    using (FileStream FileStream = new FileStream(FileInfo.FullName, (Append == true ? FileMode.Append : FileMode.Create), FileAccess.Write))
                    {
                        // Append mode forbids seeking back before the end, so only the Create case
                        // resets the position.
                        if (Append == false) FileStream.Position = 0;
                        FileStream.Write(Content, 0, Content.Length);
                        FileStream.Flush();
                    }
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
            finally
            {
                if (Mutex != null)
                {
                    Mutex.ReleaseMutex();
                    Mutex.Dispose();
                }
                Mutex = null;
                FileInfo = null;
            }
        }
        public static async Task<bool> WriteAsync(string FileName, string Content, bool Append = false, Encoding Encoding = null, bool Overwrite = true)
        {
            return await com.galnotia.sw.core.system.io.File.WriteAsync(FileName, (Encoding == null) ? System.Text.Encoding.UTF8.GetBytes(Content) : Encoding.GetBytes(Content), Append, Overwrite);
        }
        /// <summary>
        /// Gives the same results as the byte Write. Task.Yield hands a task back to the caller
        /// first, so the blocking mutex wait and the write run after this call has returned.
        /// </summary>
        public static async Task<bool> WriteAsync(string FileName, Byte[] Content, bool Append = false, bool Overwrite = true)
        {
            Mutex Mutex = null;
            FileInfo FileInfo = null;
            await Task.Yield(); // the mutex is taken and released on this one thread: no await holds it
            try
            {
                try
                {
                    if (string.IsNullOrEmpty(FileName) == true || Content == null || Content.LongLength < 1) throw new Exception("No file name or content was supplied");
                    FileInfo = new FileInfo(FileName);
                    if (FileInfo == null) throw new Exception("FileName does not match valid conventions");
                    if (Overwrite == true && Append == false) if (System.IO.File.Exists(FileInfo.FullName)) System.IO.File.Delete(FileInfo.FullName);
                    try
                    {
                        Mutex = Mutex.OpenExisting(@"Global\" + FileInfo.Name.ToLower() + File.EXT_MUTEX);
                    }
                    catch (Exception)
                    {
                        Mutex = new Mutex(false, @"Global\" + FileInfo.Name.ToLower() + File.EXT_MUTEX);
                    }
                    if (Mutex.WaitOne() == true)
                    {
                        using (FileStream FileStream = new FileStream(FileInfo.FullName, (Append == true ? FileMode.Append : FileMode.Create), FileAccess.Write))
                        {
                            if (Append == false) FileStream.Position = 0;
                            FileStream.Write(Content, 0, Content.Length);
                            FileStream.Flush();
                        }
                    }
                    return true;
                }
                catch (Exception)
                {
                    return false;
                }
            }
            finally
            {
                if (Mutex != null)
                {
                    Mutex.ReleaseMutex();
                    Mutex.Dispose();
                }
            }
        }

        /// <summary>
        /// Decodes the bytes as UTF-8 unless an encoding is given; a failed read gives null rather
        /// than an empty string.
        /// </summary>
        public static string Read(string FileName, Encoding Encoding = null)
        {
            Byte[] Data = Read(FileName);
            return (Data == null) ? null : (Encoding == null) ? System.Text.Encoding.UTF8.GetString(Data) : Encoding.GetString(Data);
        }
        /// <summary>
        /// Reads the whole file under its mutex into a new array. FileMode.OpenOrCreate means a
        /// missing file is created empty and yields an empty array, not null, and FileShare.None
        /// keeps other handles out during the read. Null comes back for an empty name or an I/O
        /// error.
        /// </summary>
        public static Byte[] Read(string FileName)
        {
            Mutex Mutex = null;
            FileInfo FileInfo = null;
            Byte[] Data = null;
            try
            {
                if (string.IsNullOrEmpty(FileName) == true) throw new Exception("No file name was supplied");
                FileInfo = new FileInfo(FileName);
                if (FileInfo == null) throw new Exception("FileName does not match valid conventions");
                try
                {
                    Mutex = Mutex.OpenExisting(@"Global\" + FileInfo.Name.ToLower() + File.EXT_MUTEX);
                }
                catch (Exception)
                {
                    Mutex = new Mutex(false, @"Global\" + FileInfo.Name.ToLower() + File.EXT_MUTEX);
                }
                if (Mutex.WaitOne() == true)
                {
                    using (System.IO.FileStream InputStream = System.IO.File.Open(FileInfo.FullName, System.IO.FileMode.OpenOrCreate, System.IO.FileAccess.Read, System.IO.FileShare.None))
                    {
                        for (var i = 0; i < FileInfo.Length; i++) { InputStream.ReadByte(); }
                        using (System.IO.MemoryStream MemoryStream = new System.IO.MemoryStream())
                        {
                            // CopyTo copies from the current position, so the stream is rewound to
                            // copy the file from its first byte.
                            InputStream.Position = 0;
                            InputStream.CopyTo(MemoryStream);
                            MemoryStream.Position = 0;
                            Data = MemoryStream.ToArray();
                        }
                    }
                }
                return Data;
            }
            catch (Exception)
            {
                return null;
            }
            finally
            {
                if (Mutex != null)
                {
                    Mutex.ReleaseMutex();
                    Mutex.Dispose();
                }
                Mutex = null;
                FileInfo = null;
            }
        }
        /// <summary>
        /// Both ReadAsync forms run the matching Read on a thread-pool thread, mutex wait included.
        /// </summary>
        public static async Task<string> ReadAsync(string FileName, Encoding Encoding = null)
        {
            return await Task.Run(() => { return Read(FileName, Encoding); });
        }
        public static async Task<Byte[]> ReadAsync(string FileName)
        {
            return await Task.Run(() => { return Read(FileName); });
        }

        /// <summary>
        /// Deletes under the file's mutex; a file that is already gone still returns true, and only
        /// an exception gives false.
        /// </summary>
        public static bool Delete(string FileName)
        {
            Mutex Mutex = null;
            FileInfo FileInfo = null;
            try
            {
                if (string.IsNullOrEmpty(FileName) == true) throw new Exception("No file name was supplied");
                FileInfo = new FileInfo(FileName);
                if (FileInfo == null) throw new Exception("FileName does not match valid conventions");
                try
                {
                    Mutex = Mutex.OpenExisting(@"Global\" + FileInfo.Name.ToLower() + File.EXT_MUTEX);
                }
                catch (Exception)
                {
                    Mutex = new Mutex(false, @"Global\" + FileInfo.Name.ToLower() + File.EXT_MUTEX);
                }
                if (Mutex.WaitOne() == true)
                {
                    if (System.IO.File.Exists(FileInfo.FullName)) System.IO.File.Delete(FileInfo.FullName);
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
            finally
            {
                if (Mutex != null)
                {
                    Mutex.ReleaseMutex();
                    Mutex.Dispose();
                }
                Mutex = null;
                FileInfo = null;
            }
        }
        public static async Task<bool> DeleteAsync(string FileName)
        {
            return await Task.Run(() => { return Delete(FileName); });
        }

        /// <summary>
        /// Copies without the file mutex. With Overwrite true an existing destination is deleted
        /// first; with false an existing destination makes File.Copy throw, which returns false.
        /// The result is whether the destination exists afterwards, with a relative path resolved
        /// against the current directory.
        /// </summary>
        public static bool Copy(string Src, string Dst, bool Overwrite = true)
        {
            try
            {
                if (string.IsNullOrEmpty(Src) == true || string.IsNullOrEmpty(Dst) == true) throw new Exception("Both source and destination file parameters must be supplied");
                FileInfo Source = new FileInfo(Src);
                if (Overwrite == true) if (System.IO.File.Exists(Dst)) System.IO.File.Delete(Dst);
                System.IO.File.Copy(Source.FullName, Dst, Overwrite);
                return System.IO.File.Exists(new FileInfo(Dst).FullName);
            }
            catch (Exception)
            {
                return false;
            }
            finally
            {

            }
        }
        public static async Task<bool> CopyAsync(string Src, string Dst, bool Overwrite = true)
        {
            return await Task.Run(() => { return Copy(Src, Dst, Overwrite); });
        }

        /// <summary>
        /// Moves as copy-then-delete through Copy, so the same Overwrite rules apply and the source
        /// is kept if the copy fails. The final expression is false only when the source still
        /// exists and the destination does not; a delete that throws also ends as false.
        /// </summary>
        public static bool Move(string Src, string Dst, bool Overwrite = true)
        {
            try
            {
                if (string.IsNullOrEmpty(Src) == true || string.IsNullOrEmpty(Dst) == true) throw new Exception("Both source and destination file parameters must be supplied");
                FileInfo Source = new FileInfo(Src);
                if (Copy(Source.FullName, Dst, Overwrite) == false) throw new Exception("Could not copy file");
                System.IO.File.Delete(Source.FullName);
                return !((System.IO.File.Exists(Source.FullName) == true) && (System.IO.File.Exists(new FileInfo(Dst).FullName) == false));
            }
            catch (Exception)
            {
                return false;
            }
            finally
            {

            }
        }
        public static async Task<bool> MoveAsync(string Src, string Dst, bool Overwrite = true)
        {
            return await Task.Run(() => { return Move(Src, Dst, Overwrite); });
        }

        /// <summary>
        /// Serializes the object to text with the base class's Serialize and writes it as UTF-8,
        /// replacing any old file, to &lt;runtime type full name, lower-cased&gt;.acfg. The name
        /// comes from GetType() while ConfigRead uses typeof(T), so an object written through a
        /// base-typed T is found only by reading with its concrete type.
        /// </summary>
        public static bool ConfigWrite<T>(T Entity)
        {
            try
            {
                if (Entity == null) throw new Exception("No object was supplied");
                return Write(Entity.GetType().FullName.ToLower() + ".acfg", Serialize(Entity), false, null, true);
            }
            catch (Exception)
            {
                return false;
            }
            finally
            {

            }
        }
        public static async Task<bool> ConfigWriteAsync<T>(T Entity)
        {
            return await Task.Run(() => { return ConfigWrite<T>(Entity); });
        }

        /// <summary>
        /// Reads &lt;typeof(T).FullName, lower-cased&gt;.acfg as UTF-8 text and deserializes it
        /// through the base class. Because Read uses OpenOrCreate, a missing config file is created
        /// empty before deserializing; any failure returns default(T).
        /// </summary>
        public static T ConfigRead<T>()
        {
            try
            {
                return com.galnotia.sw.core.BaseClass.DeserializeGenerics<T>(Read(typeof(T).FullName.ToLower() + ".acfg", null));
            }
            catch (Exception)
            {
                return default(T);
            }
            finally
            {

            }
        }
        /// <summary>
        /// The file read runs synchronously on the caller's thread; only the deserialization is
        /// awaited.
        /// </summary>
        public static async Task<T> ConfigReadAsync<T>()
        {
            try
            {
                return await com.galnotia.sw.core.BaseClass.DeserializeGenericsAsync<T>(Read(typeof(T).FullName.ToLower() + ".acfg", null));
            }
            catch (Exception)
            {
                return default(T);
            }
            finally
            {

            }
        }

        /// <summary>
        /// Shifts numbered backups up by one and moves the file itself to .1, keeping at most
        /// ShadowCopies copies, without taking the file mutex. With ShadowCopies 3, FileName.3 is
        /// deleted, .2 becomes .3 and .1 becomes .2. FileName then becomes FileName.1, leaving
        /// nothing at FileName. Returns false for an empty name, ShadowCopies below 1, a missing
        /// file or a failed move.
        /// </summary>
        public static bool Rotate(string FileName, int ShadowCopies)
        {
            try
            {
                if (string.IsNullOrEmpty(FileName) == true) throw new Exception("No file name was supplied");
                if (ShadowCopies < 1) throw new Exception("Shadow copies must be greater/equal 1");
                if (System.IO.File.Exists(FileName) == true)
                {
                    if (System.IO.File.Exists(FileName + "." + ShadowCopies.ToString())) System.IO.File.Delete(FileName + "." + ShadowCopies.ToString());
                    // Counting down from the highest index means each move's target has just been
                    // deleted or moved away.
                    for (int i = ShadowCopies - 1; i > 0; i--)
                    {
                        if (System.IO.File.Exists(FileName + "." + i.ToString())) System.IO.File.Move(FileName + "." + i.ToString(), FileName + "." + (i + 1).ToString());
                    }
                    if (System.IO.File.Exists(FileName) == true)
                    {
                        System.IO.File.Move(FileName, FileName + ".1"); System.IO.File.Delete(FileName);
                    }
                    return true;
                }
                throw new Exception("File name " + FileName + " doesnt exist. Rotation not possible.");
            }
            catch (Exception)
            {
                return false;
            }
            finally
            {

            }
        }
        /// <summary>
        /// Runs Rotate on a thread-pool thread and returns its result.
        /// </summary>
        public static async Task<bool> RotateAsync(string FileName, int ShadowCopies)
        {
            try
            {
                return await Task.Run(() => { return Rotate(FileName, ShadowCopies); });
            }
            catch (Exception)
            {
                return false;
            }
            finally
            {

            }
        }
        #endregion
    }
}
