/*
 * Checks AudioModel against real files: each test instance writes a placeholder .wav under a
 * GUID-based name, and the tests assert that UpdateName moves the file keeping its extension,
 * refuses to overwrite an existing file and restores the title, and that Delete removes the file.
 */
using System;
using System.IO;
using AudioRecoding.Model;
using Xunit;

namespace AudioRecoding.Tests
{
    /// <summary>
    /// Works in Documents\SpeakerRecording, as the program does, and removes what it creates there.
    /// </summary>
    public class AudioModelTests : IDisposable
    {
        readonly string folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "SpeakerRecording");
        /// <summary>
        /// Records whether the folder was absent before the constructor ran, so Dispose removes
        /// only a folder this test made.
        /// </summary>
        readonly bool folderCreated;
        /// <summary>
        /// Dispose deletes name + "*", which also catches the "-renamed", "-taken" and ".mp4" files
        /// the tests create.
        /// </summary>
        readonly string name = "test-" + Guid.NewGuid().ToString("N");
        readonly AudioModel model;

        public AudioModelTests()
        {
            // Must run before CreateDirectory, after which the folder would always exist.
            folderCreated = !Directory.Exists(folder);
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, name + ".wav"), "recording");
            model = new AudioModel { AudioTitle = name, AudioFileName = Path.Combine(folder, name + ".wav") };
        }

        public void Dispose()
        {
            foreach (var file in Directory.GetFiles(folder, name + "*"))
                File.Delete(file);
            // Directory.Delete without recursion throws if anything else has been put in the
            // folder meanwhile.
            if (folderCreated)
                Directory.Delete(folder);
        }

        [Fact]
        public void RenameMovesTheFileAndTheModelFollows()
        {
            var oldFileName = model.AudioFileName;

            // The new name is passed without an extension, as the expected paths below show.
            model.UpdateName(name + "-renamed");

            Assert.Equal(Path.Combine(folder, name + "-renamed.wav"), model.AudioFileName);
            Assert.Equal("recording", File.ReadAllText(model.AudioFileName));
            Assert.False(File.Exists(oldFileName));
        }

        [Fact]
        public void RenameKeepsTheExtensionOfTheFile()
        {
            File.WriteAllText(Path.Combine(folder, name + ".mp4"), "video");
            var video = new AudioModel { AudioTitle = name, AudioFileName = Path.Combine(folder, name + ".mp4") };

            video.UpdateName(name + "-renamed");

            Assert.Equal(Path.Combine(folder, name + "-renamed.mp4"), video.AudioFileName);
            Assert.Equal("video", File.ReadAllText(video.AudioFileName));
        }

        [Fact]
        public void RenameOntoAnExistingFileChangesNothingAndTheTitleGoesBack()
        {
            var taken = Path.Combine(folder, name + "-taken.wav");
            File.WriteAllText(taken, "other");
            var oldFileName = model.AudioFileName;

            // Home sets the title before it asks for the move.
            model.AudioTitle = name + "-taken";
            model.UpdateName(name + "-taken");

            Assert.Equal(oldFileName, model.AudioFileName);
            // The refused rename must also undo the title set just before it.
            Assert.Equal(name, model.AudioTitle);
            Assert.Equal("recording", File.ReadAllText(oldFileName));
            Assert.Equal("other", File.ReadAllText(taken));
        }

        [Fact]
        public void DeleteRemovesTheFile()
        {
            model.Delete();

            // AudioFileName still holds the old path after Delete, so it names the removed file.
            Assert.False(File.Exists(model.AudioFileName));
        }
    }
}
