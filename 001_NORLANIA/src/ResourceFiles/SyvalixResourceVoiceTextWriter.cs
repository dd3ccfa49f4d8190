/*
 * Groups image, voice or text blocks under one control command. writeCommand emits a header with
 * each block's size, and writeStream then writes the block bodies in the same list order. Each
 * header entry therefore lines up with its body.
 */
using System;
using System.Collections.Generic;
using System.IO;
using guiDesignLibrary.ResourceFiles;

namespace ResourceFiles
{
    public class SyvalixResourceVoiceTextWriter : SyvalixResourceAbstract
    {
        private SYVALIX_CONTROL_CMD type;
        List<SyvalixResourceImgVoiceTextBlock> elements = new List<SyvalixResourceImgVoiceTextBlock>();

        public List<SyvalixResourceImgVoiceTextBlock> Elements
        {
            get { return elements; }
        }

        public SyvalixResourceVoiceTextWriter(SYVALIX_CONTROL_CMD type)
        {
            this.type = type;
        }

        public override SYVALIX_CONTROL_CMD getCommandId()
        {
            return this.type; 
        }

        public override SYVALIX_CONTROL_CMD getStreamDestination()
        {
            return type;
        }

        public override void writeCommand(BinaryWriter w)
        {
            // LOAD_LANGUAGE_DEF takes exactly one block, and its command holds only that block's
            // two-byte size.
            if (type == SYVALIX_CONTROL_CMD.LOAD_LANGUAGE_DEF)
            {
                if (elements.Count != 1)
                    throw new Exception("On LOAD_LANGUAGE_DEF(0x24) it is only allowed to have 1 element attached to it.");
                foreach (SyvalixResourceImgVoiceTextBlock a in elements)
                {
                    w.Write(a.Size);
                }
            }
            else
            {
                // For other commands, a byte 1 is followed by the block count, then each block's
                // Id as a byte, then each block's size as a ushort. Count and ids are cut to one
                // byte, and an unset Id of -1 is written as 255.
                w.Write((byte)1);
                w.Write((byte)elements.Count);
                foreach (SyvalixResourceImgVoiceTextBlock a in elements)
                {
                    w.Write((byte)a.Id);
                }
                foreach (SyvalixResourceImgVoiceTextBlock a in elements)
                {
                    w.Write(a.Size);
                }
            }
        }

        public override void writeStream(BinaryWriter w)
        {
            // Bodies follow the list order used for ids and sizes in writeCommand, so reordering
            // Elements changes both outputs together.
            foreach (SyvalixResourceImgVoiceTextBlock a in elements)
            {
                a.write(w);
            }
        }

        public void add(SyvalixResourceImgVoiceTextBlock e)
        {
            elements.Add(e);
        }
    }

    public abstract class SyvalixResourceImgVoiceTextBlock
    {
        /// <summary>
        /// -1 marks a block that has no id assigned.
        /// </summary>
        protected int id = -1;

        public int Id
        {
            get { return id; }
            set { id = value; }
        }

        /// <summary>
        /// Size calls getSize each time it is read, so it reflects the block's current contents.
        /// </summary>
        public ushort Size
        {
            get
            {
                return getSize();
            }
        }

        public abstract void write(BinaryWriter w);
        public abstract ushort getSize();
    }
}
