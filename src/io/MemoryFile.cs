/*
 * Shares a string between processes through a named memory-mapped file (lower-cased name plus
 * .mmf), with each access guarded by a global named mutex ending in .memory.mutex. Write creates a
 * map sized to the content and stores the text NUL-terminated. Read opens the map by name and
 * returns the text before the first NUL. The generic overloads key the map by the type's
 * lower-cased full name, write JSON through Newtonsoft.Json and read back through the base class's
 * DeserializeGenerics. Failures come back as false, null or default(T).
 */
using System;
using System.Text;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace com.galnotia.sw.core.system.io
{
    public class MemoryFile : BaseClass
    {
        private const string EXT_MUTEX = ".memory.mutex";
        private const string EXT_MMF = ".mmf";
        // a named map lives only while a handle to it is open: this one holds each name's last write
        private static readonly System.Collections.Concurrent.ConcurrentDictionary<string, System.IO.MemoryMappedFiles.MemoryMappedFile> MemoryMappedFiles = new System.Collections.Concurrent.ConcurrentDictionary<string, System.IO.MemoryMappedFiles.MemoryMappedFile>();

        public MemoryFile()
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

        #region MemoryFile
        /// <summary>
        /// Capacity is the UTF-8 byte count plus one for the terminator. StreamWriter's default
        /// UTF-8 writes no BOM, so the text fits exactly: "héllo" is 6 bytes, and a capacity of 7
        /// holds them plus the NUL. An empty or null name or content returns false, and text that
        /// contains a NUL is cut at that point on Read.
        /// </summary>
        public static bool Write(string FileName, string Content)
        {
            Mutex Mutex = null;
            System.IO.MemoryMappedFiles.MemoryMappedFile MemoryMappedFile = null;
            StreamWriter StreamWriter = null;
            try
            {
                if (string.IsNullOrEmpty(FileName) == true || string.IsNullOrEmpty(Content) == true) throw new Exception("No file name or content was supplied");
                try
                {
                    Mutex = Mutex.OpenExisting(@"Global\" + FileName.ToLower() + MemoryFile.EXT_MUTEX);
                }
                catch (Exception)
                {
                    Mutex = new Mutex(false, @"Global\" + FileName.ToLower() + MemoryFile.EXT_MUTEX);
                }
                if (Mutex.WaitOne() == true)
                {
                    // Disposing this process's previous map for the name first lets CreateOrOpen
                    // build one of the new size, unless another handle still keeps the old map
                    // open.
                    if (MemoryFile.MemoryMappedFiles.TryRemove(FileName.ToLower(), out MemoryMappedFile) == true) MemoryMappedFile.Dispose();
                    MemoryMappedFile = System.IO.MemoryMappedFiles.MemoryMappedFile.CreateOrOpen(FileName.ToLower() + MemoryFile.EXT_MMF, System.Text.Encoding.UTF8.GetByteCount(Content) + 1);
                    MemoryFile.MemoryMappedFiles[FileName.ToLower()] = MemoryMappedFile;
                    StreamWriter = new StreamWriter(MemoryMappedFile.CreateViewStream());
                    // The view can extend past the written content, so Read relies on this NUL to
                    // find where the text stops.
                    StreamWriter.Write(Content + "\0");
                    StreamWriter.Close();
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
            finally
            {
                MemoryMappedFile = null;
                if (Mutex != null)
                {
                    Mutex.ReleaseMutex();
                    Mutex.Dispose();
                }
                if (StreamWriter != null)
                {
                    StreamWriter.Close();
                    StreamWriter.Dispose();
                }
                Mutex = null;
            }
        }
        public static async Task<bool> WriteAsync(string FileName, string Content)
        {
            return await Task.Run(() => { return Write(FileName, Content); });
        }

        /// <summary>
        /// Keys the map by the type's lower-cased full name and stores the object as JSON; a null
        /// object returns false.
        /// </summary>
        public static bool Write<T>(T Data)
        {
            try
            {
                if (Data == null) throw new Exception("No data submited");
                return Write(typeof(T).FullName.ToLower(), Newtonsoft.Json.JsonConvert.SerializeObject(Data));
            }
            catch (Exception)
            {
                return false;
            }
            finally
            {

            }
        }
        public static async Task<bool> WriteAsync<T>(T Data)
        {
            return await Task.Run(() => { return Write<T>(Data); });
        }


        /// <summary>
        /// Opens the map by name under the mutex, reads the view to its end and keeps only the text
        /// before the first NUL. The using closes only this handle, so the map survives while the
        /// writing process still holds its own. A missing map or a null name returns null.
        /// </summary>
        public static string Read(string FileName)
        {
            Mutex Mutex = null;
            System.IO.MemoryMappedFiles.MemoryMappedFile MemoryMappedFile = null;
            StreamReader Reader = null;
            try
            {
                try
                {
                    Mutex = Mutex.OpenExisting(@"Global\" + FileName.ToLower() + MemoryFile.EXT_MUTEX);
                }
                catch (Exception)
                {
                    Mutex = new Mutex(false, @"Global\" + FileName.ToLower() + MemoryFile.EXT_MUTEX);
                }
                if (Mutex.WaitOne() == true)
                {
                    using (MemoryMappedFile = System.IO.MemoryMappedFiles.MemoryMappedFile.OpenExisting(FileName.ToLower() + MemoryFile.EXT_MMF))
                    {
                        Reader = new StreamReader(MemoryMappedFile.CreateViewStream());
                        return Reader.ReadToEnd().Split('\0')[0];
                    }
                }
                return null;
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
                if (Reader != null)
                {
                    Reader.Close();
                    Reader.Dispose();
                }
                Mutex = null;
            }
        }
        public static async Task<string> ReadAsync(string FileName)
        {
            return await Task.Run(() => { return Read(FileName); });
        }

        /// <summary>
        /// Deserializes the text stored under the type's lower-cased full name; any failure returns
        /// default(T).
        /// </summary>
        public static T Read<T>()
        {
            try
            {
                return DeserializeGenerics<T>(Read(typeof(T).FullName.ToLower()));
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
        /// Reads the map synchronously on the caller's thread and awaits only the deserialization.
        /// </summary>
        public static async Task<T> ReadAsync<T>()
        {
            try
            {
                return await DeserializeGenericsAsync<T>(Read(typeof(T).FullName.ToLower()));
            }
            catch (Exception)
            {
                return default(T);
            }
            finally
            {

            }
        }
        #endregion        
    }
}
