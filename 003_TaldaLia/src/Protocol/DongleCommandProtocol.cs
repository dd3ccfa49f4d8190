using System;
using log4net;

using TaldaLia.FTDI;

namespace TaldaLia.Protocol
{
    /// <summary>
    /// beinhaltet alle Methoden um mit dem Protokoll der seriellen
    /// Schnittstelle auszutauschen. Dazu gehoert das senden und das
    /// empfangen.
    /// </summary>
    class DongleCommandProtocol
    {
        #region usart protocol constants

        // dongle command and type constants
        //

        /// <summary>
        /// Die Daten des esubs/DSP Befehls befinden sich immer an Position 0.
        /// </summary>
        private const byte DC_COMMAND_POSTION = 0;

        /// <summary>
        /// Groesse des Befehls im Datenpaket
        /// </summary>
        private const byte DC_COMMAND_SIZE = 1;

        /// <summary>
        /// Die Daten des USART-Befehles befinden sich immer an Position 1 der
        /// Nutzdaten.
        /// </summary>
        private const byte DC_DATA_START_POSITION = 1;

        /// <summary>
        /// Für den DATA Befehl stehen maximal 4 Byte zur Verfuegung der Nutzdatenaustausch
        /// hat 4 Byte
        /// </summary>
        private const byte DC_DATA_SIZE = 4;

        /// <summary>
        /// Kommandos, die über das DC-Protokoll an den DC gerichtet werden können.
        /// </summary>
        internal enum DC_COMMAND
        {
            /// <summary>
            /// Each value is sent as the first frame byte and must match the receiver, so values
            /// must not be renumbered. 12 is not assigned.
            /// </summary>
            DC_ERROR = 0,			//!< Fehlerbehandlung
            DC_MODE = 1,			//!< Umschalten auf verschiedene Modi
            DC_MACADR = 2,			//!< CID3-MAC ADR setzen
            DC_WLINK_POWER = 3,		//!< WLink4-Funkmodul auf Strom sparen einstellen (auf DC-PCB)
            DC_GET_STATUS = 4,		//!< Statusinformationen anfordern
            DC_WLINK_MAC = 5,		//!< zu verwendende MAC einstellen -> abhängig von der Region
            DC_WLINK_CHANNEL = 6,	//!< Priorisierung der Funkkanäle (auch für Multi-Channel, EU-Version)
            DC_MELTAFEN_ADD_IND = 7,		//!< MELTAFEN-Indikation "added" an App
            DC_MELTAFEN_REMOVE_IND = 8,	//!< MELTAFEN-Indikation "removed" an App
            DC_MELTAFEN_MODE_CONFIG = 9, //!< config, welche Sensoren wann ihren Modus melden
            DC_MELTAFEN_MODE_REQ = 10,	//!< Modus des Sensors anfordern
            DC_MELTAFEN_MODE_IND = 11,	//!< Modus des Sensors mitteilen
            DC_UPDATE_FAST = 13,	//!< Einstellung des Updateverfahren
            DC_BOOT_MODE = 14,      //!< Einstellung des Booting
        }

        /// <summary>
        /// Parameter für den DC-Mode-Config-Befehl.
        /// </summary>
        internal enum DcModeConfigParameters
        {
            DC_MODE_SEND_NONE = 0x00, //!< es werden keine Modus-Indikationen gesendet
            DC_MODE_SEND_MODE = 0x01, //!< boolsche Funktionsweise der MELTAFEN sofort nach Aenderung senden
        }

        #endregion

        #region fields

        /// <summary>
        /// a singelton class has only the access of its internal functions
        /// </summary>
        private static DongleCommandProtocol uniqueInstance = null;

        #endregion

        #region events

        static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Delegate for Receiving USART Protocol Command Events
        /// </summary>
        public delegate void ReceiveDcCommandDelegate(uint timeStamp,
                                                       DC_COMMAND command,
                                                       Byte[] parameter,
                                                       byte parameterLength);

        /// <summary>
        /// Event to receive Dongle Command.
        /// </summary>
        public event ReceiveDcCommandDelegate ReceiveDcCommandEvent;

        #endregion

        #region functions

        /// <summary>
        /// The first call creates the shared instance, which subscribes to UsartProtocol's dongle
        /// event. Each further instance made with the public constructor adds another subscription.
        /// </summary>
        public static DongleCommandProtocol Instance()
        {
            if (uniqueInstance == null)
            {
                uniqueInstance = new DongleCommandProtocol();
            }
            return uniqueInstance;
        }

        #endregion

        #region constructor

        /// <summary>
        /// Der DC_Prototcoll-Konstruktor registriert den Event-Handler 
        /// ReceiveDongleCommandHandler beim Low-Level-Usart_Dispatcher,
        /// wenn dieser ein Dongle-Kommando empfaengt.
        /// </summary>
        public DongleCommandProtocol()
        {
            /* register a event handler to receive usart protocol information
            from the usart dispatcher*/
            UsartProtocol.Instance().ReceiveDongleCommandEvent += ReceiveDongleCommandHandler;
        }

        #endregion

        #region message exchange

        /// <summary>
        /// Versendet ein Dongle-Kommando mit gegebenem Payload.
        /// Die Datenlaenge des Payloads muss beachtet werden.
        /// Es wird nicht überprüft ob ein Datensatz geschrieben wird, der 
        /// auf dem Empfänger nicht verfügbar ist.
        /// </summary>
        /// <param name="driver">driver of the serial interface</param>
        /// <param name="command">Dongle-Kommando</param>
        /// <param name="data">parameter array</param>
        /// <param name="data_len">length of parameter array</param>
        /// <returns>erfolgreich gesendet</returns>
        /// <see cref="DC_COMMAND"/>
        public bool Send(FtdiDriver driver, DC_COMMAND command, Byte[] data, byte data_len)
        {
            /* buffer erzeugen */
            Byte[] txbuffer = new Byte[1 + data_len];

            /* erstes Feld des Puffers mit Dongle-Kommando belegen */
            txbuffer[0] = (Byte)command;

            /* copy DATA of bytearray to DC Protokoll frame*/
            if (data != null)
            {
                // The frame is the command byte followed by the parameters: DC_WLINK_MAC with two
                // bytes gives [5, p0, p1]. CopyTo copies the whole data array, so it must not be
                // longer than data_len, or the call throws. A shorter array leaves the remaining
                // bytes zero.
                data.CopyTo(txbuffer, 1); //in txbuffer ab pos1 die daten kopieren
            }

            /* Senden der Daten des generischen Protokolls ueber den
            * UsartDispatcher an das MELTAFEN. */
            return UsartProtocol.Instance().Send(ref driver,
                                                 UsartProtocol.USART_PROTOCOL.USART_PROTOCOL_DONGLE,
                                                 txbuffer,
                                                 (Byte)txbuffer.GetLength(0),
                                                 false);
        }

        /// <summary>
        /// Wird der Event-Handler des UsartProtokolls benutzt um die 
        /// vollstaendigen Daten zu erhalten wird dieser Event-Handler 
        /// genutzt, um die Event-Daten auszuwerten.
        /// Als Ergebnis wird gegebenen Falls, der Event "ReceiveDcCommandEvent"
        /// ausgeloest.
        /// </summary>
        /// <param name="timeStamp">time in milliseconds since 01.01.1970 00:00</param>
        /// <param name="data">empfangene Daten</param> 
        /// <param name="offset">Byteoffset gueltiger Nutzdaten</param> 
        /// <param name="length">Menge der gueltigen Daten ab dem Byteoffset</param>
        private void ReceiveDongleCommandHandler(uint timeStamp, Byte[] data, byte offset, byte length)
        {
            /* create data array and copy payload */
            Byte[] payload = new byte[length - 1];
            // The command byte at data[offset] is not part of the payload: offset 3 and length 4
            // give command data[3] and payload data[4..6]. length counts the command byte, so it
            // must be at least 1.
            Array.Copy(data, offset + 1, payload, 0, payload.Length);
            // The payload is built even without subscribers. The event runs synchronously on the
            // thread that UsartProtocol calls the handler from.
            if (ReceiveDcCommandEvent != null)
            {
                ReceiveDcCommandEvent(timeStamp,
                                     (DC_COMMAND)data[offset],
                                     payload,
                                     (Byte)(length - 1));
            }
            

        }

        #endregion
    }
}
