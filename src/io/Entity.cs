/*
 * Saves and loads one object of a generic type per file, serializing it with the base class's byte
 * serializer and handing the bytes to File.Write or File.Read, which lock each file name with a
 * cross-process mutex. Every method builds the path the same way. It starts from the type's full
 * name, lower-cased, plus .ajson in the current directory, then applies FileName and
 * FileExtension. Exceptions, including a null entity or a missing file, are caught and returned as
 * false or default(T).
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Threading.Tasks;

namespace com.galnotia.sw.core.system.io
{
    public class Entity : BaseClass
    {
        public Entity()
        {
            try
            {

            }
            catch(Exception)
            {
               
            }
            finally
            {

            }
        }

        #region Entity
        /// <summary>
        /// With no arguments the target is the lower-cased type name plus .ajson, resolved against
        /// the current directory. A FileName gets .ajson appended to its full path, and a
        /// FileExtension, given without its dot, then replaces that suffix. For example, FileName
        /// "data/cfg" with FileExtension "json" becomes data/cfg.ajson; the name cfg.ajson minus
        /// the extension .ajson leaves cfg, so the file is &lt;current dir&gt;/data/cfg.json.
        /// Returns false if the entity is null or if serializing or writing fails.
        /// </summary>
        public static bool Write<T>(T Entity, string FileName = "", string FileExtension = "")
        {
            FileInfo FileInfo = null;
            try
            {
                if(Entity == null) throw new Exception("No Entity was supplied");
                FileInfo = new FileInfo(typeof(T).FullName.ToLower() + ".ajson");
                if (string.IsNullOrEmpty(FileName) == false)
                {
                    FileInfo = new FileInfo(new FileInfo(FileName).FullName + FileInfo.Extension);
                }
                if (string.IsNullOrEmpty(FileExtension) == false) FileInfo = new FileInfo(Path.Combine(FileInfo.Directory.FullName, FileInfo.Name.Substring(0, (FileInfo.Name.Length - FileInfo.Extension.Length))) + "." + FileExtension);
                return com.galnotia.sw.core.system.io.File.Write(FileInfo.FullName, SerializeAllBytes<T>(Entity));
            }
            catch(Exception)
            {
                return false;
            }
            finally
            {
                FileInfo = null;
            }
        }
        /// <summary>
        /// Uses the same path rules as Write; serialization and the file write are both awaited,
        /// and an exception from either ends as false.
        /// </summary>
        public static async Task<bool> WriteAsync<T>(T Entity, string FileName = "", string FileExtension = "")
        {
            FileInfo FileInfo = null;
            try
            {
                if (Entity == null) throw new Exception("No Entity was supplied");
                FileInfo = new FileInfo(typeof(T).FullName.ToLower() + ".ajson");
                if (string.IsNullOrEmpty(FileName) == false)
                {
                    FileInfo = new FileInfo(new FileInfo(FileName).FullName + FileInfo.Extension);
                }
                if (string.IsNullOrEmpty(FileExtension) == false) FileInfo = new FileInfo(Path.Combine(FileInfo.Directory.FullName, FileInfo.Name.Substring(0, (FileInfo.Name.Length - FileInfo.Extension.Length))) + "." + FileExtension);
                return await com.galnotia.sw.core.system.io.File.WriteAsync(FileInfo.FullName, await SerializeAllBytesAsync<T>(Entity));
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
        /// FileName is first tried as a file: if FileName plus the given extension (or .ajson)
        /// exists, it is used. Otherwise FileName is taken as a directory holding &lt;lower-cased
        /// type name&gt;.ajson, so with FileName "store" and no store.ajson the path becomes
        /// store/&lt;type&gt;.ajson. The extension step then swaps the suffix as in Write. A
        /// missing final file, a read failure or a deserialization error returns default(T), which
        /// for a value type is its zero value, not null.
        /// </summary>
        public static T Read<T>(string FileName = "", string FileExtension = "")
        {
            FileInfo FileInfo = null;
            try
            {
                FileInfo = new FileInfo(typeof(T).FullName.ToLower() + ".ajson");
                if (string.IsNullOrEmpty(FileName) == false)
                {
                    if (System.IO.File.Exists(new FileInfo(FileName).FullName + (string.IsNullOrEmpty(FileExtension) ? FileInfo.Extension : "." + FileExtension)))
                        FileInfo = new FileInfo(new FileInfo(FileName).FullName + FileInfo.Extension);
                    else
                        FileInfo = new FileInfo(Path.Combine(new FileInfo(FileName).FullName, FileInfo.Name));
                }
                if (string.IsNullOrEmpty(FileExtension) == false) FileInfo = new FileInfo(Path.Combine(FileInfo.Directory.FullName, FileInfo.Name.Substring(0, (FileInfo.Name.Length - FileInfo.Extension.Length))) + "." + FileExtension);
                // The explicit check is needed because File.Read opens with OpenOrCreate and would
                // otherwise create an empty file at this path.
                if (System.IO.File.Exists(FileInfo.FullName) == false) throw new Exception("File does not exists");
                return DeserializeGenerics<T>(com.galnotia.sw.core.system.io.File.Read(FileInfo.FullName));
            }
            catch (Exception)
            {
                return default(T);
            }
            finally
            {
                FileInfo = null;
            }
        }
        /// <summary>
        /// Async form of Read with the same path resolution; the existence checks run synchronously
        /// before the first await.
        /// </summary>
        public static async Task<T> ReadAsync<T>(string FileName = "", string FileExtension = "")
        {
            FileInfo FileInfo = null;
            try
            {
                FileInfo = new FileInfo(typeof(T).FullName.ToLower() + ".ajson");
                if (string.IsNullOrEmpty(FileName) == false)
                {
                    if (System.IO.File.Exists(new FileInfo(FileName).FullName + (string.IsNullOrEmpty(FileExtension) ? FileInfo.Extension : "." + FileExtension)))
                        FileInfo = new FileInfo(new FileInfo(FileName).FullName + FileInfo.Extension);
                    else
                        FileInfo = new FileInfo(Path.Combine(new FileInfo(FileName).FullName, FileInfo.Name));
                }
                if (string.IsNullOrEmpty(FileExtension) == false) FileInfo = new FileInfo(Path.Combine(FileInfo.Directory.FullName, FileInfo.Name.Substring(0, (FileInfo.Name.Length - FileInfo.Extension.Length))) + "." + FileExtension);
                if (System.IO.File.Exists(FileInfo.FullName) == false) throw new Exception("File does not exists");
                return await DeserializeGenericsAsync<T>(await com.galnotia.sw.core.system.io.File.ReadAsync(FileInfo.FullName));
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
