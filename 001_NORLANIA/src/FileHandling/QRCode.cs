/*
 * Builds QR-code payload strings, either from a serial number or from a Prilano2 device's settings
 * plus its recorded test-step results, and renders any such string as a PNG-backed XImage.
 * create_qr_code encodes the text with ZXing, enlarges the bitmap sixfold through scale, and hands
 * the PNG bytes to PdfSharp. The three content builders work independently. The two Prilano2
 * builders both end with the same digit chain from getTestResultsChainString, which calls
 * getTestStepResultInt once per step type. The only shared state is the static Random that
 * supplies the nonce byte.
 */
using PdfSharp.Drawing;
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using System.IO;
using ZXing;
using ZXing.QrCode;
using NORLANIA.Models;
using NORLANIA.Util;
using NORLANIA.FunctionTest.TestSteps;
using NORLANIA.FunctionTest;
using NORLANIA.Stores;

namespace NORLANIA.FileHandling {
    /// <summary>
    /// Util class to handle all QR-Code Operations.
    /// </summary>
    public class QRCode {
        /// <summary>
        /// One instance serves every call to get_qr_code_content and supplies its single nonce
        /// byte.
        /// </summary>
        private static Random random = new Random();

        /// <summary>
        /// ZXing's QR writer encodes the content into a bitmap, which is scaled by 6 and saved as
        /// PNG into the memory stream. PdfSharp then reads the image back from that stream, so the
        /// PNG must be fully written before XImage.FromStream runs.
        /// </summary>
        public static XImage create_qr_code(string content) {
            using MemoryStream memory_stream = new MemoryStream();
            BarcodeWriter qr_code_generator = new BarcodeWriter
            {
                Format = BarcodeFormat.QR_CODE
            };
            // The image is enlarged before it is encoded as PNG; for example, a 100×100 writer
            // output becomes a 600×600 PNG.
            scale(qr_code_generator.Write(content), 6).Save(memory_stream, ImageFormat.Png);
            return XImage.FromStream(memory_stream);
        }

        /// <summary>
        /// Returns a new bitmap that is factor times larger in each dimension and leaves the input
        /// unchanged; for example, width 50 with factor 6 gives width 300.
        /// </summary>
        private static Bitmap scale(Bitmap input, int factor) {
            int w = input.Width * factor;
            int h = input.Height * factor;

            Bitmap output = new Bitmap(w, h);
            using (Graphics gfx = Graphics.FromImage(output)) {
                // Nearest-neighbour copies each source pixel into a solid factor×factor block, so
                // module edges stay hard instead of blurring into grey.
                gfx.InterpolationMode = InterpolationMode.NearestNeighbor;
                // Half offset samples pixel centres, which avoids the half-pixel shift that
                // otherwise leaves a partial row and column at the edges of a nearest-neighbour
                // upscale.
                gfx.PixelOffsetMode = PixelOffsetMode.Half;
                gfx.DrawImage(input, new Rectangle(0, 0, w, h));
            }

            return output;

        }

        /// <summary>
        /// Packs the serial, the current UTC Unix seconds and one random byte into 9 bytes. These
        /// Base64-encode to exactly 12 characters with no padding, because 9 is a multiple of 3,
        /// and the result is prefixed with a fixed tag carrying U or T. Two calls for the same
        /// serial in the same second differ only if their nonces differ.
        /// </summary>
        public static string get_qr_code_content(string serial_nr, bool is_test_report) {
            string product_flag = "U"; 
            if (is_test_report) {
                product_flag = "T";
            }
            using (MemoryStream memory_stream = new MemoryStream()) {
                using (BinaryWriter writer = new BinaryWriter(memory_stream)) {
                    // The text is parsed as a 64-bit value and then truncated to 32 bits, so
                    // 4294967297 becomes 1 and -1 becomes 4294967295. Non-numeric text throws
                    // FormatException.
                    uint serialNumber = (uint)Int64.Parse(serial_nr);
                    // BinaryWriter writes little-endian, so serial 1 is stored as the bytes 01 00
                    // 00 00.
                    writer.Write(serialNumber); // 4 Byte
                    // The cast keeps only the low 32 bits of the seconds count.
                    uint timestamp = (uint)DateTimeOffset.UtcNow.ToUnixTimeSeconds();
                    writer.Write(timestamp);    // 4 Byte
                    // Random.Next returns a non-negative int, and masking it keeps the low 8 bits.
                    byte nonce = (byte)(random.Next() & (0xFF)); // 0-255: 
                    writer.Write(nonce);        // 1 Byte
                    // Total: 9 Bytes
                }
                // The array is read after the writer has been disposed, so all 9 bytes are already
                // flushed into the stream.
                string base64Data = Convert.ToBase64String(memory_stream.ToArray());
                return $"barry{product_flag}__{base64Data}";
            }
        }

        /// <summary>
        /// Produces a semicolon-separated record of device fields in a fixed order, followed by the
        /// test digit chain. Booleans go through BoolToInt, versions through ToCompressedString,
        /// and all three dates use the same format string. The ten menu-visibility flags form a
        /// single field of concatenated digits with no separators, so a reader must split that
        /// field by position. Whatever decodes the code relies on this field order.
        /// </summary>
        public static string get_qr_code_content_like_new_sw(Prilano2 prilano, TestStepStore store) {
            return
                prilano.SerialNumber + ";" +
                prilano.LastServiceDate.Date.ToString("yyyddMM") + ";" +
                prilano.NextServiceDate.Date.ToString("yyyddMM") + ";" +
                MappingDictionariesPrilano2.BoolToInt[prilano.SelfTest].ToString() + ";" +
                prilano.BatteryLevel.ToString() + ";" +
                prilano.BatteryType.ToString() + ";" +
                prilano.WarrantyExpires.Date.ToString("yyyddMM") + ";" +
                prilano.FirmwareVersionWithSVN.ToCompressedString() + ";" +
                prilano.HardwareIndex.ToString() + ";" +
                prilano.BootloaderVersionWithSVN.ToCompressedString() + ";" +
                MappingDictionariesPrilano2.LanguageReverseToInt[prilano.Language].ToString() + ";" +
                prilano.Family.ToString() + ";" +
                prilano.DeviceType.ToString() + ";" +
                MappingDictionariesPrilano2.BoolToInt[prilano.ProSearch].ToString() + ";" +
                prilano.AudioGuidance + ";" +
                prilano.FineSearchGuidance + ";" + 
                MappingDictionariesPrilano2.BoolToInt[prilano.ProCheck].ToString() + ";" +
                MappingDictionariesPrilano2.BoolToInt[prilano.AutoRevertSearchToSend].ToString() + ";" +
                prilano.AutoRevertSearchToSendTimeout.ToString() + ";" +
                MappingDictionariesPrilano2.BoolToInt[prilano.VitalData].ToString() + ";" +
                MappingDictionariesPrilano2.BoolToInt[prilano.DarkMode].ToString() + ";" +
                MappingDictionariesPrilano2.BoolToInt[prilano.SilentMode].ToString() + ";" +
                prilano.GroupCheckDistance.ToString() + ";" +
                prilano.TotalOperatingDuration.ToString() + ";" +
                prilano.TotalTimeInSearchMode.ToString() + ";" +
                MappingDictionariesPrilano2.BoolToInt[prilano.VoiceGuidanceUnlock].ToString() + ";" +
                MappingDictionariesPrilano2.BoolToInt[prilano.VoiceGuidance].ToString() + ";" +
                prilano.AudioVoiceType.ToString() + ";" +
                prilano.AudioVersion.ToCompressedString() + ";" +
                prilano.GUIVersion.ToCompressedString() + ";" +
                prilano.FirmwareBLEVersionWithSVN.ToCompressedString() + ";" +
                prilano.BootloaderBLEVersionWithSVN.ToCompressedString() + ";" +
                MappingDictionariesPrilano2.BoolToInt[prilano.ShowGroupCheckMenuVisibility].ToString() +
                MappingDictionariesPrilano2.BoolToInt[prilano.ShowSettingsMenuVisibility].ToString() +
                MappingDictionariesPrilano2.BoolToInt[prilano.ShowServiceInfoMenuVisibility].ToString() +
                MappingDictionariesPrilano2.BoolToInt[prilano.LanguageMenuVisibility].ToString() +
                MappingDictionariesPrilano2.BoolToInt[prilano.VoiceGuidanceMenuVisibility].ToString() +
                MappingDictionariesPrilano2.BoolToInt[prilano.OwnerMenuVisibility].ToString() +
                MappingDictionariesPrilano2.BoolToInt[prilano.AdvancedSearchSettingsMenuVisibility].ToString() +
                MappingDictionariesPrilano2.BoolToInt[prilano.GroupCheckDistanceMenuVisibility].ToString() +
                MappingDictionariesPrilano2.BoolToInt[prilano.BluetoothMenuVisibility].ToString() +
                MappingDictionariesPrilano2.BoolToInt[prilano.ResetToFactorySettingsMenuVisibility].ToString() + ";" +
                getTestResultsChainString(store);


        }

        /// <summary>
        /// Builds a shorter record: six device fields followed by the same test digit chain. Field
        /// formatting matches get_qr_code_content_like_new_sw, but the field order does not.
        /// </summary>
        public static string get_qr_code_content_like_old_sw(Prilano2 prilano, TestStepStore store) {
            return
                prilano.SerialNumber + ";" +
                prilano.NextServiceDate.Date.ToString("yyyddMM") + ";" +
                prilano.DeviceType.ToString() + ";" +
                prilano.FirmwareVersionWithSVN.ToCompressedString() + ";" +
                prilano.FirmwareBLEVersionWithSVN.ToCompressedString() + ";" +
                prilano.HardwareIndex.ToString() + ";" +
                getTestResultsChainString(store);
        }

        /// <summary>
        /// Emits one digit per step type in this fixed order, 29 digits in total, so a digit's
        /// position identifies its step. If every step passed, the result is 29 twos; a step type
        /// missing from the store contributes 0.
        /// </summary>
        private static string getTestResultsChainString(TestStepStore store) {
            return getTestStepResultInt(store, typeof(InitializeTestEnvironmentTestStep)).ToString() +
                getTestStepResultInt(store, typeof(MainSwitchTestStep)).ToString() +
                getTestStepResultInt(store, typeof(DisplayBreakageTestStep)).ToString() +
                getTestStepResultInt(store, typeof(CaseAndButtonsTestStep)).ToString() +
                getTestStepResultInt(store, typeof(BatteryCompartmentTestStep)).ToString() +
                getTestStepResultInt(store, typeof(BatteryContactsTestStep)).ToString() +
                getTestStepResultInt(store, typeof(DeviceStartupTestStep)).ToString() +
                getTestStepResultInt(store, typeof(DeviceInfoTestStep)).ToString() +
                getTestStepResultInt(store, typeof(VoltageTestTestStep)).ToString() +
                getTestStepResultInt(store, typeof(PowerConsumptionTestStep)).ToString() +
                getTestStepResultInt(store, typeof(AntennaSelfTestTestStep)).ToString() +
                getTestStepResultInt(store, typeof(AntennaTestStep)).ToString() +
                getTestStepResultInt(store, typeof(TransmitFrequencyTestStep)).ToString() +
                getTestStepResultInt(store, typeof(SENDControlLEDTestStep)).ToString() +
                getTestStepResultInt(store, typeof(LCDBacklightTestStep)).ToString() +
                getTestStepResultInt(store, typeof(SpeakerTestStep)).ToString() +
                getTestStepResultInt(store, typeof(AmbientLightSensorTestStep)).ToString() +
                getTestStepResultInt(store, typeof(AmbientLightSensorCoveredTestStep)).ToString() +
                getTestStepResultInt(store, typeof(DisplayTestStep)).ToString() +
                getTestStepResultInt(store, typeof(SwitchSearchOnOffTestStep)).ToString() +
                getTestStepResultInt(store, typeof(ButtonUpTestStep)).ToString() +
                getTestStepResultInt(store, typeof(ButtonDownTestStep)).ToString() +
                getTestStepResultInt(store, typeof(ButtonMARKTestStep)).ToString() +
                getTestStepResultInt(store, typeof(InsertBatteriesTestStep)).ToString() +
                getTestStepResultInt(store, typeof(NextMaintenanceDateTestStep)).ToString() +
                getTestStepResultInt(store, typeof(SwitchOffTestStep)).ToString() +
                getTestStepResultInt(store, typeof(ProcedureTestStep)).ToString() +
                getTestStepResultInt(store, typeof(CommentAndObservationTestStep)).ToString() +
                getTestStepResultInt(store, typeof(FinishTestStep)).ToString();
        }

        /// <summary>
        /// Scans the store in list order and returns the code for the first step whose Typename
        /// equals the given type's simple name; any later duplicates are ignored. States other than
        /// PASSED, FAILED and ABORTED map to 1, and 0 means no matching step was found.
        /// </summary>
        private static int getTestStepResultInt(TestStepStore testStepStore, Type type) {
            foreach (TestStep teststep in testStepStore.List) {
                // Only simple names are compared, so step types with the same name in different
                // namespaces would match each other.
                if (((UndefinedTestStep)(object)teststep).Typename == type.Name) {
                    switch (teststep.State) {
                        case TestState.PASSED:
                            return 2; // equivalent in old sw
                        case TestState.FAILED:
                            return 3; // equivalent in old sw
                        case TestState.ABORTED:
                            return 4; // equivalent in old sw
                        default:
                            return 1; // equivalent in old sw
                    }
                }
            }
            return 0; // equivalent in old sw, not executed.
        }
    }
}
