/*
 * Declares what every resource writer must provide: a command id, a stream destination, and
 * separate command and stream outputs.
 */
using System.IO;
using guiDesignLibrary.ResourceFiles;

namespace ResourceFiles
{
    public abstract class SyvalixResourceAbstract
    {
        public abstract SYVALIX_CONTROL_CMD getCommandId();
        public abstract SYVALIX_CONTROL_CMD getStreamDestination();
        public abstract void writeCommand(BinaryWriter w);
        public abstract void writeStream(BinaryWriter w);
    }
}
