/*
 * Exercises the file helpers on disk and in shared memory. Entity and the config methods store an
 * object in a file named after its type's lower-cased full name in the current directory. File is
 * checked for writing, appending, reading, copying, moving, deleting, lock detection and rotation,
 * and MemoryFile for passing a string or an object through a named region. Tests that set the
 * current directory cannot run side by side, hence the assembly attribute; the other file tests
 * each work in a fresh temporary folder.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using com.galnotia.sw.core.system.io;
using Xunit;
using File = com.galnotia.sw.core.system.io.File;

// Entity and ConfigWrite use the current directory, which the tests here set
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace com.galnotia.sw.core.tests
{
	public class IoTests
	{
		/// <summary>
		/// A GUID in the folder name keeps one test's files apart from another's; the folders are
		/// not removed afterwards.
		/// </summary>
		private static String NewFolder()
		{
			return Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "core-tests-" + Guid.NewGuid().ToString("N"))).FullName;
		}

		[Fact]
		public async Task Entity_WritesAndReads_UnderEachName()
		{
			System.Environment.CurrentDirectory = NewFolder();
			Assert.True(Entity.Write(new Person { Name = "Default" }));
			// With no name given, the file is the type's lower-cased full name with an .ajson
			// extension, relative to the current directory just set.
			Assert.True(System.IO.File.Exists(typeof(Person).FullName.ToLower() + ".ajson"));
			Assert.Equal("Default", Entity.Read<Person>().Name);

			Assert.True(await Entity.WriteAsync(new Person { Name = "Bob" }, "bob"));
			Assert.Equal("Bob", (await Entity.ReadAsync<Person>("bob")).Name);

			// An explicit extension replaces .ajson, so the entity lands in ann.json and has to be
			// read back with the same extension.
			Assert.True(Entity.Write(new Person { Name = "Ann" }, "ann", "json"));
			Assert.True(System.IO.File.Exists("ann.json"));
			Assert.Equal("Ann", Entity.Read<Person>("ann", "json").Name);
			Assert.Equal("Ann", (await Entity.ReadAsync<Person>("ann", "json")).Name);

			// a folder name: the entity under its type's name in that folder
			Directory.CreateDirectory("store");
			// Writing to store/<type name> and then reading with just "store" shows that a folder
			// name passed to Read resolves to the type-named file inside it.
			Assert.True(Entity.Write(new Person { Name = "Kept" }, Path.Combine("store", typeof(Person).FullName.ToLower())));
			Assert.Equal("Kept", Entity.Read<Person>("store").Name);
			Assert.Equal("Kept", (await Entity.ReadAsync<Person>("store")).Name);
		}

		[Fact]
		public async Task File_WritesAppendsReadsCopiesMovesAndDeletes()
		{
			String Folder = NewFolder(), Name = Path.Combine(Folder, "a.txt"), Copy = Path.Combine(Folder, "b.txt"), Moved = Path.Combine(Folder, "c.txt");
			Assert.True(File.Write(Name, "hello"));
			Assert.True(File.Write(Name, " world", true, null, false));
			Assert.True(await File.WriteAsync(Name, "!", true, null, false));
			Assert.Equal("hello world!", File.Read(Name, null));
			// The short form with only the append flag also adds the text directly after the
			// existing content, as the expected result has no separator.
			Assert.True(File.Write(Name, " Append", true));
			Assert.True(await File.WriteAsync(Name, " again", true));
			Assert.Equal("hello world! Append again", File.Read(Name, null));
			// Resets the content so the copy and the move below carry a known text.
			Assert.True(File.Write(Name, "hello world!", false, null, false));

			Assert.True(await File.CopyAsync(Name, Copy));
			Assert.True(File.Move(Copy, Moved));
			Assert.False(System.IO.File.Exists(Copy));
			Assert.Equal("hello world!", await File.ReadAsync(Moved, null));
			Assert.True(File.Delete(Moved));
			Assert.False(System.IO.File.Exists(Moved));
			// Writing to the path just deleted creates the file again.
			Assert.True(await File.WriteAsync(Moved, "new", false, null, false));
			Assert.Equal("new", File.Read(Moved, null));

			for (Int32 i = 0; i < 10; i++)
			{
				Assert.True(await File.WriteAsync(Name, "line " + i.ToString()));
				Assert.Equal("line " + i.ToString(), await File.ReadAsync(Name, null));
			}
		}

		[Fact]
		public async Task File_IsFileLocked_WhileAnotherHandleHoldsIt()
		{
			String Name = Path.Combine(NewFolder(), "locked.txt");
			File.Write(Name, "x");
			// FileShare.None makes every other open fail while this stream lives, so IsFileLocked
			// reports true and Read gives null rather than throwing.
			using (new FileStream(Name, FileMode.Open, FileAccess.ReadWrite, FileShare.None))
			{
				Assert.True(await File.IsFileLockedAsync(Name));
				Assert.Null(File.Read(Name, null));
			}
			// Disposing the stream at the end of the using block releases the file.
			Assert.False(File.IsFileLocked(Name));
		}

		[Fact]
		public async Task File_Config_WritesAndReadsAnObject()
		{
			System.Environment.CurrentDirectory = NewFolder();
			Assert.True(await File.ConfigWriteAsync(new Person { Name = "Config", Age = 7 }));
			// Config files follow the same naming as Entity but end in .acfg.
			Assert.True(System.IO.File.Exists(typeof(Person).FullName.ToLower() + ".acfg"));
			Assert.Equal(7, File.ConfigRead<Person>().Age);
			Assert.Equal("Config", (await File.ConfigReadAsync<Person>()).Name);
		}

		[Fact]
		public async Task File_Rotate_KeepsTheOrder()
		{
			String Name = Path.Combine(NewFolder(), "app.log");
			// Each pass writes a new app.log and rotates with a limit of two: after three runs
			// "run 3" sits in .1, "run 2" in .2, and "run 1" is dropped instead of reaching .3.
			for (Int32 i = 1; i <= 3; i++)
			{
				File.Write(Name, "run " + i.ToString());
				Assert.True(File.Rotate(Name, 2));
			}
			Assert.Equal("run 3", System.IO.File.ReadAllText(Name + ".1"));
			Assert.Equal("run 2", System.IO.File.ReadAllText(Name + ".2"));
			Assert.False(System.IO.File.Exists(Name + ".3"));
			// Rotation answers false once the base file is gone, as the last Rotate moved it to
			// .1, and also when the limit is zero.
			Assert.False(await File.RotateAsync(Name, 2));
			Assert.False(File.Rotate(Name + ".1", 0));
		}

		[Fact]
		public async Task MemoryFile_WritesAndReads_AStringAndAnObject()
		{
			String Name = "core-tests-" + Guid.NewGuid().ToString("N");
			Assert.True(MemoryFile.Write(Name, "hello"));
			Assert.Equal("hello", await MemoryFile.ReadAsync(Name));
			Assert.True(MemoryFile.Write(Name, "one\ntwo"));
			Assert.Equal("one\ntwo", MemoryFile.Read(Name));
			// Forcing a collection and pending finalizers before the read checks that the named
			// region still holds the full 4096-character text.
			String Page = new String('x', 4096);
			Assert.True(MemoryFile.Write(Name, Page));
			GC.Collect();
			GC.WaitForPendingFinalizers();
			Assert.Equal(Page, MemoryFile.Read(Name));

			// With no name, the typed Write and Read meet in the same region, since only the type
			// is shared between the calls.
			Assert.True(await MemoryFile.WriteAsync(new Person { Name = "Shared", Age = 3 }));
			Assert.Equal("Shared", MemoryFile.Read<Person>().Name);
			Assert.Equal(3, (await MemoryFile.ReadAsync<Person>()).Age);
		}
	}
}
