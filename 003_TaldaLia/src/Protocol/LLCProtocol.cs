using System;
using System.Collections.Generic;
using log4net;

using TaldaLia.FTDI;

namespace TaldaLia.Protocol
{
    /// Klasse des Dispatchers, der ein Paket des LLC-Protokolls zusammenbaut und verstehen kann.
    /// dabei werden die Daten des LLC-Protokolls in ein die Daten tragendes USART-Protokoll eingebettet.
    
    class LlcProtocol
    {
        #region constants
        /// <summary>
        /// Groesse des LLC-Headers
        /// </summary>
        public const byte LLC_HEADER_SIZE = 5;

        /// <summary>
        /// Maximale Groesse der LLC Nutzdaten
        /// Die LLC-Groesse von 23-Byte korreliert mit usart.h #define USART_PROTOCOL_MAX_SIZE		48
        /// wird 23-Byte weiter erhöht dann muss auch die USART_PROTOCOL_MAX_SIZE erhöht werden
        /// </summary>
        public const byte LLC_DATA_SIZE = 23;

        #endregion

        #region usart protocol constants

        /// <summary>
        /// LLC Message Position im Datenpaket
        /// </summary>
        private const byte MESSAGE_TYPE_POSTION = 0;

        /// <summary>
        /// Groesse des Message Types im Datenpaket
        /// </summary>
        private const byte MESSAGE_TYPE_SIZE = 1;

        /// <summary>
        /// LLC MAC_Adresse Position im Datenpaket
        /// </summary>
        private const byte MACADR_POSITION = 1;

        /// <summary>
        /// Größe der LLC MAC_Adresse im Datenpaket
        /// </summary>
        private const byte MACADR_SIZE = 4;

        /// <summary>
        /// LLC Data Position im Datenpaket
        /// </summary>
        private const byte DATA_POSITION = (MACADR_SIZE + MESSAGE_TYPE_SIZE);

        #endregion

        #region variables
        /// <summary>
        /// shared instance from singleton
        /// </summary>
        private UsartProtocol usartInstance;

                /// <summary>
        /// Instanz der einmalig erzeugten Klasse
        /// </summary>
        private static LlcProtocol uniqueInstance = null;
        #endregion

        

        /// <summary>
        /// Message Types für das LLC-Protokoll
        /// </summary>
        internal enum LlcMessageTypes
        {
            MeltafenMonOutput = 0x00, MeltafenMonReply = MeltafenMonOutput,			//!< a.k.a. MELTAFEN_MON_OUTPUT
            MeltafenMonInput = 0x01,			//!< a.k.a. MELTAFEN_MON_INPUT
            PingReq = 0x02,				//!< a.k.a. MELTAFEN_PING_REQ
            PingInd = 0x01,				//!< a.k.a MELTAFEN_PING_IND
            /// <summary>
            /// Transfer messages come in pairs where the acknowledge is the request plus one, for
            /// example UpgradeStart 0xE2 and UpgradeStartAck 0xE3.
            /// </summary>
            UpgradeStart = 0xE2,			//!< Beginn des ESF-Upgrades
            UpgradeStartAck = 0xE3,		//!< MELTAFEN:   Antwort auf UpgradeStart
            UpgradeData = 0xE4,			//!< Upgrade-Daten
            UpgradeDataAck = 0xE5,		//!< MELTAFEN:   Antwort auf UpgradeData
            UpgradeFinished = 0xE6,		//!< Abschluß des ESF-Upgrades
            UpgradeFinishedAck = 0xE7,	//!< MELTAFEN:   Antwort auf UpgradeFinished
            UpgradeAbort = 0xE8,			//!< Abbruch des Firmware-Upgrades
            BinaryStart = 0xE9,			//!< Beginn der Binärdatei über Llc
            BinaryStartAck = 0xEA,		//!< Antwort auf BinaryStart
            BinaryData = 0xEB,			//!< Binärdaten
            BinaryDataAck = 0xEC,			//!< Antwort auf BinaryData
            BinaryFinished = 0xED,		//!< Abschluß der Binärdatei über LLC
            BinaryFinishedAck = 0xEE,		//!< Antwort auf BinaryFinished
            BinaryAbort = 0xEF, 			//!< Abbruch des Binärdatei-Transfers über LLC
        }

        static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Delegate for Receiving LLC Protokoll Events
        /// </summary>
        public delegate void ReceiveLlcEventDelegate(uint timeStamp, 
                                                     UInt32 macAddr,
                                                     LlcMessageTypes messageType,
                                                     byte[] data, 
                                                     byte offset,
                                                     byte length);

        /// <summary>
        /// Event to receive LLC frame
        /// </summary>
        public event ReceiveLlcEventDelegate ReceiveLlcEvent;

        /// <summary>
        /// Event to receive LLC Tester frame
        /// </summary>
        public event ReceiveLlcEventDelegate ReceiveLlcEventTester;

        /// <summary>
        /// The first call creates the shared instance. Its constructor subscribes to both
        /// UsartProtocol LLC events, so each further instance receives the frames as well.
        /// </summary>
        public static LlcProtocol Instance()
        {
            if (uniqueInstance == null)
            {
                uniqueInstance = new LlcProtocol();
            }
            return uniqueInstance;
        }
        #region getter and setter

        /// <summary>
        /// setter, getter for the usartLLCinstance
        /// </summary>
        public UsartProtocol UsartInstance
        {
            set { usartInstance = value; }
            get { return usartInstance; }
        }
        #endregion


        /// <summary>
        /// Sending goes through UsartInstance, which the setter can replace. Receiving stays bound
        /// to UsartProtocol.Instance().
        /// </summary>
        public LlcProtocol()
        {
            // Registrierung des Event-Handlers, um vom Usart-Dispatcher den LLC-Event zu erhalten
            UsartProtocol.Instance().ReceiveLlcCommandEvent += ReceiveLlcCommandHandler;

            // Registrierung des Event-Handlers, um vom Usart-Dispatcher den LLC-Event zu erhalten
            UsartProtocol.Instance().ReceiveLlcCommandEventTester += ReceiveLlcCommandHandlerTester;

            //set Instance
             UsartInstance = UsartProtocol.Instance();
        }

        #region LLC-Usart message exchange

        /// <summary>
        /// Versendet ein LLC-Paket mit gegebenem Payload an gegebene MAC-Adresse.
        /// Die maximale Datenlaenge von LLC_DATA_SIZE Byte muss beachtet werden.
        /// </summary>
        /// <param name="driver">driver of the serial interface</param>
        /// <param name="macAdr">Mac Address of receiver MELTAFEN</param>
        /// <param name="messageType">LLC-Message-Type</param>
        /// <param name="upperLayerData">Class for LLC Message</param>
        /// <param name="upperLayerDataLength">length of tx data, range (0..23)</param>
        /// <param name="tester">Parameter for testing</param>
        /// <returns>erfolgreich gesendet</returns>
        /// <see cref="LlcMessageTypes"/>
        public bool Send(FtdiDriver driver, UInt32 macAdr, LlcMessageTypes messageType, Byte[] upperLayerData, Byte upperLayerDataLength, bool tester)
        {
            /* generate the LLC frame, which is the payload of a USART protocol frame */
            /* Protokolldaten aufbauen */
            Byte[] txBuffer = new Byte[LLC_HEADER_SIZE + LLC_DATA_SIZE];

            /* check size of the input data, should match the agreed size for the LLC protocol*/
            if (upperLayerDataLength > LLC_DATA_SIZE)
            {
                // The frame is always 5 header bytes plus 23 data bytes, 28 in total: [0] type,
                // [1..4] MAC, [5..27] data. Unused data bytes stay zero. This check covers the
                // declared length only; the whole upperLayerData array is copied below and must
                // also fit into 23 bytes.
                throw new Exception("upperLayerDataLenght > LLC_DATA_SIZE, llcprotocol.send()");
            }
            /* Message Types setzen */
            txBuffer[MESSAGE_TYPE_POSTION] = (Byte)messageType;

            /* MAC Address in LLC-Daten schreiben ( Big Endian ! ) */
            MacAddrToByteArray(macAdr, txBuffer, MACADR_POSITION);

            /* copy data from the upper layer to the LLC data position */
            upperLayerData.CopyTo(txBuffer, DATA_POSITION);

            /* Senden der Daten des generischen Protokolls ueber den
            * UsartDispatcher an das MELTAFEN. */
            return UsartInstance.Send(ref driver,
                                      UsartProtocol.USART_PROTOCOL.USART_PROTOCOL_LLC,
                                      txBuffer,
                                      (Byte)txBuffer.GetLength(0),
                                      tester);
        }


        /// <summary>
        /// Der Usart-Dispatcher ruft diesen Event auf, um vollstaendige 
        /// Daten ueber das LLC-Protokoll zu erhalten.
        /// Als Ergebnis wird auf das Empfangen eines LLCs "
        /// "ReceiveLlcCommandEvent" ausgeloest.
        /// </summary>
        /// <param name="timeStamp">time in milli seconds since 01.01.1970 00:00</param>
        /// <param name="data">empfangene Daten</param> 
        /// <param name="offset">Byteoffset gueltiger Nutzdaten</param> 
        /// <param name="length">Menge der gueltigen Daten ab dem Byteoffset</param>
        private void ReceiveLlcCommandHandler(uint timeStamp, Byte[] data, Byte offset, Byte length)
        {
            /* retrieve and store the MAC-address */
            UInt32 adr = ByteArrayToMacAddr(data, offset + MACADR_POSITION);

            /* llc message type and payload has to be passed on to the subscriber*/
            if (ReceiveLlcEvent != null)
            {
                /* offset +5 wird gebraucht da die vollstaendigen Daten ueber das Usart_Protokoll kommen */
                /* verschiedene Parameter des LLC Moduls: timeStamp,adr,LLC-Message-Type,Daten,Index,Länge */
                ReceiveLlcEvent(timeStamp,
                                 adr,
                                (LlcMessageTypes)data[offset],
                                data,
                                (Byte)(offset + DATA_POSITION),
                                (Byte)(length - DATA_POSITION));
            }
            else
            {
                // Without a subscriber, the received frame is dropped after this warning.
                log.Warn("ReceiveLlcCommandHandler : no event receiver registered");
            }
        }

        /// <summary>
        /// Same layout as ReceiveLlcCommandHandler, but the MAC bytes are not read and a fixed
        /// address is passed. The literal 5 equals DATA_POSITION: offset 2 and length 28 give the
        /// data offset 7 and length 23. length must cover the 5 header bytes, otherwise the byte
        /// cast wraps: 3 becomes 254.
        /// </summary>
        private void ReceiveLlcCommandHandlerTester(uint timeStamp, Byte[] data, Byte offset, Byte length)
        {


            // set mac address for tester MELTAFEN
            uint adr = 0xafafafaf;

            /* llc message type and payload has to be passed on to the subscriber*/
            if (ReceiveLlcEventTester != null)
            {
                /* offset +5 wird gebraucht da die vollstaendigen Daten ueber das Usart_Protokoll kommen */
                /* verschiedene Parameter des LLC Moduls: timeStamp,adr,LLC-Message-Type,Daten,Index,Länge */
                ReceiveLlcEventTester(timeStamp,
                                 adr,
                                (LlcMessageTypes)data[offset],
                                data,
                                (Byte)(offset + 5),
                                (Byte)(length - 5));
            }
            else
            {
                log.Warn("ReceiveLlcCommandHandler : no event receiver registered");
            }
        }


        #endregion

        #region helper functions

        /// <summary>
        /// Writes the address big-endian into four bytes from dataOffset: 0x12345678 becomes 12 34
        /// 56 78.
        /// </summary>
        private void MacAddrToByteArray(UInt32 input, Byte[] data, int dataOffset)
        {
            // copy string to address
            data[dataOffset + 3] = (Byte)(input & 0xFF);
            data[dataOffset + 2] = (Byte)((input >> 8) & 0xFF);
            data[dataOffset + 1] = (Byte)((input >> 16) & 0xFF);
            data[dataOffset + 0] = (Byte)((input >> 24) & 0xFF);
        }

        /// <summary>
        /// Inverse of MacAddrToByteArray: the bytes 12 34 56 78 give 0x12345678. Four bytes must be
        /// available from dataOffset.
        /// </summary>
        public UInt32 ByteArrayToMacAddr(Byte[] data, int dataOffset)
        {
            // return as uint from big endian format
            return ((UInt32)(data[dataOffset]) << 24) |
                   ((UInt32)(data[dataOffset + 1]) << 16) |
                   ((UInt32)(data[dataOffset + 2]) << 8) |
                   ((UInt32)(data[dataOffset + 3]) << 0);
        }
        #endregion

    }
}
