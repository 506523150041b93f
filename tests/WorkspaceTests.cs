/*
 * Tests the ImagXpress workspace: its settings with their defaults and range checks, disposal that
 * detaches a Processor, the debug log, independence of separate instances, a Processor's area and
 * region switches, and the about box. Each test creates and disposes its own workspace, so a
 * setting changed in one test does not carry into the next.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Drarivan.ImagXpressSdk;
using Xunit;

namespace Drarivan.ImagXpressSdk.Tests
{
    public class WorkspaceTests
    {
        [Fact]
        public void WorkspaceKeepsItsSettingsAndDisposesWhatItOwns()
        {
            ImagXpress ix = new ImagXpress();
            Processor processor = new Processor(ix);
            ix.ProgressPercent = 25;
            ix.DebugErrorLevel = DebugErrorLevel.Development;
            ix.DebugLogFile = "ix.log";

            Assert.Equal(25, ix.ProgressPercent);
            Assert.Equal(DebugErrorLevel.Development, ix.DebugErrorLevel);
            Assert.Equal("ix.log", ix.DebugLogFile);
            // Version is expected to match the SDK assembly's own version number.
            Assert.Equal(typeof(ImagXpress).Assembly.GetName().Version.ToString(), ix.Version);
            Assert.Same(ix, processor.Workspace);

            // A second Dispose must not throw; afterwards the processor no longer refers to the
            // workspace and Debug reads false.
            ix.Dispose();
            ix.Dispose();
            Assert.Null(processor.Workspace);
            Assert.False(ix.Debug);
        }

        [Fact]
        public void TwoWorkspacesLiveSideBySide()
        {
            using (ImagXpress first = new ImagXpress())
            using (ImagXpress second = new ImagXpress())
            {
                first.ProgressPercent = 5;
                second.ProgressPercent = 50;
                Assert.Equal(5, first.ProgressPercent);
                Assert.Equal(50, second.ProgressPercent);
            }
            using (ImagXpress again = new ImagXpress())
            {
                // A fresh workspace starts at 10 whatever was set on disposed ones.
                Assert.Equal(10, again.ProgressPercent);
            }
        }

        [Fact]
        public void OutOfRangeSettingsAreRefused()
        {
            using (ImagXpress ix = new ImagXpress())
            {
                // A bad percentage surfaces as ImagXpressException with ErrorInvalidOption
                // wrapping the range error, while a bad enum throws InvalidEnumArgumentException
                // directly; the refused writes leave the default 10 in place.
                ImagXpressException low = Assert.Throws<ImagXpressException>(() => ix.ProgressPercent = 0);
                Assert.Equal(Result.ErrorInvalidOption, low.Result);
                Assert.IsType<ArgumentOutOfRangeException>(low.InnerException);
                Assert.Throws<ImagXpressException>(() => ix.ProgressPercent = 101);
                Assert.Throws<InvalidEnumArgumentException>(() => ix.DebugErrorLevel = (DebugErrorLevel)7);
                Assert.Equal(10, ix.ProgressPercent);
            }
        }

        [Fact]
        public void DebugLogGetsALinePerCallAtTheDetailedLevelOnly()
        {
            // A unique temp name, so the existence check cannot see a file left by an earlier run.
            string log = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".log");
            using (ImagXpress ix = new ImagXpress())
            {
                ix.DebugLogFile = log;
                // At Production level, even with Debug on, nothing is written, not even an empty
                // file.
                ix.DebugErrorLevel = DebugErrorLevel.Production;
                ix.Debug = true;
                ix.ProgressPercent = 20;
                Assert.False(File.Exists(log));

                // Only the level change and the 30 percent call are logged; the 40 percent call
                // comes after Debug is off, which gives exactly two lines.
                ix.DebugErrorLevel = DebugErrorLevel.Detailed;
                ix.ProgressPercent = 30;
                ix.Debug = false;
                ix.ProgressPercent = 40;
            }
            // Read after the using block, so the workspace is disposed before the file is opened.
            string[] lines = File.ReadAllLines(log);
            File.Delete(log);
            Assert.Equal(2, lines.Length);
            Assert.Contains("IX_SetErrorLevel Ok", lines[0]);
            Assert.Contains("IX_SetProgressPercent Ok", lines[1]);
        }

        [Fact]
        public void ProcessorNeedsAWorkspace()
        {
            // The cast selects the ImagXpress constructor overload for the null argument.
            ProcessorException e = Assert.Throws<ProcessorException>(() => new Processor(null as ImagXpress));
            Assert.Contains("ImagXpress", e.Message);
        }

        [Fact]
        public void AreaAndRegionTurnEachOtherOff()
        {
            using (ImagXpress ix = new ImagXpress())
            using (Processor processor = new Processor(ix))
            {
                processor.SetArea(new RectangleF(1, 1, 4, 4));
                Assert.True(processor.EnableArea);
                processor.EnableRegion = true;
                Assert.False(processor.EnableArea);
                processor.EnableArea = true;
                Assert.False(processor.EnableRegion);
                // A zero-width rectangle turns area processing off instead of enabling an empty
                // area.
                processor.SetArea(new RectangleF(1, 1, 0, 4));
                Assert.False(processor.EnableArea);
            }
        }

        [Fact]
        public void AboutBoxOpensAndCloses()
        {
            using (ImagXpress ix = new ImagXpress())
            using (Timer timer = new Timer())
            {
                string shown = null;
                timer.Interval = 100;
                // Closes the first open form and records its title; AboutBox blocks until that
                // happens.
                timer.Tick += (s, e) =>
                {
                    foreach (Form form in Application.OpenForms)
                    {
                        shown = form.Text;
                        form.Close();
                        return;
                    }
                };
                timer.Start();
                ix.AboutBox();
                Assert.Equal("About ImagXpress", shown);
            }
        }
    }
}
