/*
 * Static helpers for the data-log view models, each covered in turn below. They hold the name and
 * description length limits, a lookup from HRESULT codes to help topic ids, and readers that turn
 * raw byte values from change objects into text or integers. Further helpers walk a chain of
 * nested change objects, produce debug text for them, and split a validation message into two
 * parts. ChangeObjToString picks how to decode each value by its property name, using
 * ByteToStringHelper and ByteToIntHelper, and DumpChangeObjectToDebug applies it along the chain
 * that ToEnumerable yields. Apart from the lookup map, which is only read, no state is kept.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

// ReSharper disable once CheckNamespace

namespace Logix5000.DataLog.ViewModel
{
    public static class DataLogServices
    {
        /// <summary>
        ///     Maximum length of a data log's Name property.
        /// </summary>
        public const int MaxNameLength = 40;

        /// <summary>
        ///     Maximum length of a data log's Description property.
        /// </summary>
        public const int MaxDescriptionLength = 512;

        /// <summary>
        /// Validation messages are split into their two parts at the last occurrence of this
        /// character, as SplitValidationMessage does.
        /// </summary>
        private const char ValidationErrorMessageSeparator = ';';

        public static IEnumerable<Logix5000DataLogInterop.ChangeObj> ToEnumerable(
            this Logix5000DataLogInterop.ChangeObj obj)
        {
            // The chain is walked lazily as the caller enumerates, starting with obj itself and
            // following Nested until it is null, so a null obj gives an empty sequence. A cycle in
            // Nested would make the sequence endless.
            var curObj = obj;
            while (curObj != null)
            {
                yield return curObj;
                curObj = curObj.Nested;
            }
        }

        public static string ByteToStringHelper(byte[] bytes)
        {
            if (bytes == null)
            {
                // A null array becomes the empty string instead of throwing.
                return string.Empty;
            }
            // The bytes are read as UTF-16 with two bytes per code unit, low byte first, so {0x41,
            // 0x00} gives "A".
            return System.Text.Encoding.Unicode.GetString(bytes);
        }

        public static int ByteToIntHelper(byte[] bytes)
        {
            if (bytes == null)
            {
                // Null reads as zero, the same as a stored zero.
                return 0;
            }
            // Reads the first four bytes in the machine's byte order, which is little-endian on
            // common platforms, so {0x2A, 0, 0, 0} gives 42. Extra bytes are ignored, and fewer
            // than four throws.
            return System.BitConverter.ToInt32(bytes, 0);
        }

        /// <summary>
        /// Maps an HRESULT, taken as an unsigned value, to a help topic id string. Codes not listed
        /// have no topic.
        /// </summary>
        private static Dictionary<uint, string> hresultToHelpTopicMap = new Dictionary<uint, string>()
            {
                {0x8004200A, "82296"},

                {0x80042055, "19571"},
                {0x8004208D, "39664"},
                {0x80042C00, "81216"},

                {0x80042C02, "19588"},
                {0x80042C08, "19587"},
                {0x80042C09, "19586"},
                {0x80042C0A, "19585"},

                {0x80043609, "19579"},
                {0x8004360A, "19578"},
                {0x8004360B, "19577"},
                {0x8004360C, "19576"},
                {0x8004360D, "19575"},
                {0x8004360E, "19574"},
                {0x8004360F, "22223"},
                {0x80043610, "22224"},
                {0x80043611, "22229"},
                {0x80043612, "22225"},
                {0x80043613, "19573"},
                {0x80043614, "19572"},
                {0x80043615, "22227"},
                {0x80043616, "22228"},
                {0x80043617, "22230"},
                {0x80043618, "22232"},
                {0x80043619, "78313"},
                {0x8004361A, "39663"},
                {0x8004361B, "78315"},
                {0x8004361C, "39665"},
                {0x8004361D, "78316"},
                {0x8004361F, "78318"},
                {0x80043620, "78319"},
                {0x80043622, "39666"},
                {0x80043623, "39667"},
                {0x80043624, "39668"},
                {0x80043625, "39669"},
                {0x80043626, "39670"},
                {0x80043627, "78321"},
                {0x80043628, "22231"},
                {0x80043629, "22233"},
                {0x8004362A, "22234"},
                {0x8004362B, "22235"},
                {0x8004362C, "22236"},
                {0x8004362D, "22237"},
                {0x8004362E, "22238"},
                {0x8004362F, "39671"},
                {0x80043630, "78322"},
                {0x80043631, "22239"},
                {0x80043632, "22240"},
                {0x80043633, "22241"},
                {0x80043634, "22242"},
                {0x80043635, "39672"},
                {0x80043636, "39674"},
                {0x80043637, "39661"},
                {0x80043638, "39662"},
                {0x80043639, "39663"},
                {0x8004363A, "39675"},
                {0x8004363B, "39676"},
                {0x8004363C, "69894"},
                {0x8004363D, "79541"},

                {0x80043681, "78446"},
                {0x80043691, "78447"},
                {0x80043692, "78448"},

                {0x80043B67, "78673"},
                {0x80043B68, "78674"},
                {0x80043B69, "78675"},
                {0x80043B6A, "78676"},
                {0x80043B6B, "78677"},
                {0x80043B6C, "78678"}
            };

        public static string GetHelpTopicIdFromHresult(int hresult)
        {
            // In the default unchecked context the cast keeps the bits, so a negative int HRESULT
            // with the high bit set matches the unsigned key with the same bits.
            return GetHelpTopicIdFromHresult((uint)hresult);
        }

        public static string GetHelpTopicIdFromHresult(uint hresult)
        {
            string result;
            // An unknown code gives the empty string, never null.
            if (!hresultToHelpTopicMap.TryGetValue(hresult, out result))
            {
                return string.Empty;
            }
            return result;
        }

        /// <summary>
        /// The Conditional attribute removes calls to this method from builds that do not define
        /// DEBUG.
        /// </summary>
        [System.Diagnostics.Conditional("DEBUG")]
        [ExcludeFromCodeCoverage]
        internal static void DumpChangeObjectToDebug(Logix5000DataLogInterop.ChangeObj obj)
        {
            var b = new System.Text.StringBuilder();
            // Formats each object of the nested chain as one tab-indented line.
            foreach (var curObj in obj.ToEnumerable())
            {
                b.AppendLine("\t" + ChangeObjToString(curObj));
            }
        }

        internal static string ChangeObjToString(Logix5000DataLogInterop.ChangeObj obj)
        {
            if (obj == null)
            {
                // A null object still yields a line of the usual shape, with every field shown as
                // <null>.
                return "<null>: <null> uid=<null> len=<null> ==> \"<null>\" = <null>";
            }
            var name = obj.PropName;
            string value;
            // The property name decides how the raw bytes are decoded, and a null value prints
            // <null> whatever the name.
            if (obj.Value == null)
            {
                value = "<null>";
            }
            else if ((name.EndsWith("ValidationText", StringComparison.OrdinalIgnoreCase)) ||
                     name == "Name" ||
                     name == "Description" ||
                     name == "StartTriggerExpression" ||
                     name == "StopTriggerExpression" ||
                     name == "DataType" ||
                     name == "CurrentLanguage" ||
                     name == "Language" ||
                     name == "Text" ||
                     name == "PackageUUID" ||
                     name == "DatabaseUUID" ||
                     name == "ControllerName")
            {
                // Text properties are decoded as UTF-16.
                value = DataLogServices.ByteToStringHelper(obj.Value);
            }
            else if ((name.EndsWith("ErrorCode", StringComparison.OrdinalIgnoreCase)) ||
                     name == "EROASyncState" ||
                     name == "State")
            {
                // Error codes and states print as eight hex digits, so {0x2A, 0, 0, 0} prints
                // "0000002A". A negative value prints its two's-complement bits.
                var num = DataLogServices.ByteToIntHelper(obj.Value);
                value = num.ToString("X8", System.Globalization.CultureInfo.InvariantCulture);
            }
            else if ((name.StartsWith("Is", StringComparison.OrdinalIgnoreCase) &&
                      name.EndsWith("Valid", StringComparison.OrdinalIgnoreCase)) ||
                     name == "DataCollectionType" ||
                     name == "SamplePeriod" ||
                     name == "SamplePeriodUnit" ||
                     name == "PreSamplesUnitQuantity" ||
                     name == "PreSamplesUnit" ||
                     name == "PreSamplesTotalSamples" ||
                     name == "PreSamplesDuration" ||
                     name == "PreSamplesCoarseUnit" ||
                     name == "PostSamplesUnitQuantity" ||
                     name == "PostSamplesUnit" ||
                     name == "PostSamplesTotalSamples" ||
                     name == "PostSamplesDuration" ||
                     name == "PostSamplesCoarseUnit" ||
                     name == "StartTriggerCondition" ||
                     name == "StopTriggerCondition" ||
                     name == "CaptureCount" ||
                     name == "CaptureSize" ||
                     name == "CaptureSizeUnit" ||
                     name == "CaptureType" ||
                     name == "CaptureQueueManagementType" ||
                     name == "TotalStorage" ||
                     name == "ReservedStorage" ||
                     name == "LatestUsedStorage" ||
                     name == "CaptureSizeInSamples" ||
                     name == "ConfiguredDataLogs" ||
                     name == "EnabledDataLogs" ||
                     name == "UsedStorage" ||
                     name == "TotalStorage" ||
                     name == "TotalUsedStorage" ||
                     name == "AvailableStorage" ||
                     name == "CollectionRate" ||
                     name == "ControllerLimitRate" ||
                     name == "AvailableRate" ||
                     name == "SampleEvent" ||
                     name == "SampleSetSize" ||
                     name == "Size")
            {
                // Counts, units, rates and validity flags print as signed decimal, so {0x2A, 0, 0,
                // 0} prints "42".
                var num = DataLogServices.ByteToIntHelper(obj.Value);
                value = num.ToString(System.Globalization.CultureInfo.InvariantCulture);
            }
            else if ((name.StartsWith("Is", StringComparison.OrdinalIgnoreCase) &&
                      name.EndsWith("Dirty", StringComparison.OrdinalIgnoreCase)) ||
                     name == "CanEnable" ||
                     name == "CanClear" ||
                     name == "CanReset" ||
                     name == "CanModify" ||
                     name == "CollDataOnlyInRunMode" ||
                     name == "EnabledState" ||
                     name == "EnableOnDownload" ||
                     name == "IsLanguageSwitchingEnabled" ||
                     name == "IsOnline" ||
                     name == "IsEnabled" ||
                     name == "IsDefault")
            {
                // The result is true when the first byte is nonzero. Further bytes are ignored,
                // and an empty array throws.
                var b = System.BitConverter.ToBoolean(obj.Value, 0);
                value = b.ToString();
            }
            else
            {
                // Any other property shows each byte as two hex digits joined by dashes, such as
                // "01-2A-FF".
                value = System.BitConverter.ToString(obj.Value);
            }
            // The line holds the object type, the change type, the UID as eight hex digits (31
            // shows as 0000001F), the length, the quoted property name and the decoded value.
            return string.Format(System.Globalization.CultureInfo.InvariantCulture,
                                 "{0}: {1} uid={2:X8} len={3} ==> \"{4}\" = {5}",
                                 obj.ObjectType ?? "<null>", obj.ChangeType, obj.UID, obj.Length, obj.PropName ?? "<null>", value ?? "<null>");
        }

        internal static Tuple<string, string> SplitValidationMessage(string validationMessage)
        {
            // Null, empty or whitespace-only input gives two empty strings.
            if (string.IsNullOrWhiteSpace(validationMessage))
            {
                return Tuple.Create(string.Empty, string.Empty);
            }
            // Splits at the last separator, so "a;b;c" gives "a;b" and "c". A trailing separator
            // leaves the second part empty.
            var validationMessageSeparatorIndex = validationMessage.LastIndexOf(ValidationErrorMessageSeparator);
            if (validationMessageSeparatorIndex >= 0)
            {
                return Tuple.Create(validationMessage.Substring(0, validationMessageSeparatorIndex),
                                    validationMessage.Substring(validationMessageSeparatorIndex + 1));
            }
            // With no separator the whole message is the first part and the second part is empty.
            return Tuple.Create(validationMessage, string.Empty);
        }
    }
}
