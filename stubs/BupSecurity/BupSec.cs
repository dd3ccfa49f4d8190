// Stand-in for BupSecurity.BupSec, the proprietary decryption of encrypted beacon firmware packages
// (.bupm) that BeaconFirmware calls. It is not obtainable and no decoder is written here: encrypted
// packages are refused. Plain .bup/.tup images do not pass through it.
using System;

namespace BupSecurity
{
    public class BupSec
    {
        public void DecryptFile(string sourceFile, string destinationFile)
        {
            throw new NotSupportedException("Encrypted firmware package '" + sourceFile
                + "' cannot be opened: the BupSecurity decryption is not part of this build. Use a plain .bup or .tup image.");
        }
    }
}
