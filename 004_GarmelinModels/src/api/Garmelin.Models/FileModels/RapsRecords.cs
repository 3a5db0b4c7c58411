/*
 * Fixed-width line layouts for FileHelpers, one class per record tagged AAA, BBB, CCC, YYY or ZZZ.
 * Each class is exactly 512 characters wide, with a trailing Filler sized to pad the line. Fields
 * are cut in declaration order, so a width change moves every later field unless Filler absorbs
 * the difference. CCC holds patient fields, ten identical 32-character diagnosis clusters and ten
 * risk assessment code pairs. YYY and ZZZ carry seven-character text totals. A small ConverterBase
 * maps a bool to the one-character marker "D" or a space.
 */
using FileHelpers;
using System;

#nullable disable

namespace Garmelin.Models.FileModels
{
    /// <summary>
    /// Takes effect only where a FieldConverter attribute names it. True becomes "D" and false
    /// becomes a single space.
    /// </summary>
    internal class BoolToDeleteConverter : ConverterBase
    {
        public override object StringToField(string from)
        {
            // Convert.ToBoolean accepts "True" or "False" in any case and turns a null string into
            // false. The method then returns the marker string, not a bool.
            return Convert.ToBoolean(from) ? "D" : " ";
        }

        public override string FieldToString(object from)
        {
            // Casts directly to bool, so a null or non-bool value throws here instead of writing a
            // marker.
            return ((bool)from) ? "D" : " ";
        }
    }

    /// <summary>
    /// 3+6+10+8+4+5+476 = 512 characters.
    /// </summary>
    [FixedLengthRecord]
    public class RapsRecordAAA
    {
        /// <summary>
        /// The initializer tags newly built records; when reading, the value comes from the first
        /// three characters of the line.
        /// </summary>
        [FieldFixedLength(3)]
        public string RecordId { get; set; } = "AAA";
        [FieldFixedLength(6)]
        public string SubmitterId { get; set; }
        [FieldFixedLength(10)]
        public string FileId { get; set; }
        /// <summary>
        /// yyyyMMdd uses all eight characters with no separators. The property is non-nullable, so
        /// this slot always holds a date.
        /// </summary>
        [FieldFixedLength(8)]
        [FieldConverter(ConverterKind.Date, "yyyyMMdd")]
        public DateTime TransactionDate { get; set; }
        [FieldFixedLength(4)]
        public string ProdTestInd { get; set; }
        /// <summary>
        /// The default "ICD10" is exactly five characters, so it fills the field with no padding.
        /// </summary>
        [FieldFixedLength(5)]
        public string FileDiagType { get; set; } = "ICD10";
        [FieldFixedLength(476)]
        public string Filler { get; set; }
    }

    /// <summary>
    /// 3+7+5+497 = 512 characters, the same width as the other record types.
    /// </summary>
    [FixedLengthRecord]
    public class RapsRecordBBB
    {
        [FieldFixedLength(3)]
        public string RecordId { get; set; } = "BBB";
        /// <summary>
        /// Kept as a string, so any zero padding must already be in the value. FileHelpers pads
        /// strings with spaces, left-aligned by default.
        /// </summary>
        [FieldFixedLength(7)]
        public string SequenceNo { get; set; }
        [FieldFixedLength(5)]
        public string PlanNo { get; set; }
        [FieldFixedLength(497)]
        public string Filler { get; set; }
    }

    /// <summary>
    /// 92 characters of sequence, patient and birth-date fields come first. Then follow ten
    /// diagnosis clusters of 2+8+8+1+7+3+3 = 32 characters, 25 for CorrectedMedicareId, ten
    /// 4-character risk pairs and 35 of Filler: 92+320+25+40+35 = 512.
    /// </summary>
    [FixedLengthRecord]
    public class RapsRecordCCC
    {
        [FieldFixedLength(3)]
        public string RecordId { get; set; } = "CCC";
        [FieldFixedLength(7)]
        public string SequenceNo { get; set; }
        /// <summary>
        /// Left trimming strips leading spaces from these three characters on read, so a
        /// right-aligned code comes back without padding.
        /// </summary>
        [FieldFixedLength(3)]
        [FieldTrim(TrimMode.Left)]
        public string SequenceErrorCode { get; set; }
        [FieldFixedLength(40)]
        public string PatientControlNo { get; set; }
        [FieldFixedLength(25)]
        public string Hic { get; set; }
        [FieldFixedLength(3)]
        [FieldTrim(TrimMode.Left)]
        public string HicErrorCode { get; set; }
        /// <summary>
        /// Nullable, unlike the AAA transaction date, so a record can carry no birth date.
        /// </summary>
        [FieldFixedLength(8)]
        [FieldConverter(ConverterKind.Date, "yyyyMMdd")]
        public DateTime? PatientDob { get; set; }
        [FieldFixedLength(3)]
        public string PatientDobErrorCode { get; set; }
        /// <summary>
        /// Cluster n starts at zero-based offset 92 + 32*(n-1): cluster 1 at 92, cluster 2 at 124
        /// and cluster 10 at 380. Cluster 10 ends at 411.
        /// </summary>
        [FieldFixedLength(2)]
        public string Diag1_ProviderType { get; set; }
        [FieldFixedLength(8)]
        [FieldConverter(ConverterKind.Date, "yyyyMMdd")]
        public DateTime? Diag1_FromDate { get; set; }
        [FieldFixedLength(8)]
        [FieldConverter(ConverterKind.Date, "yyyyMMdd")]
        public DateTime? Diag1_ThruDate { get; set; }
        /// <summary>
        /// A single plain string character with no converter attached.
        /// </summary>
        [FieldFixedLength(1)]
        public string Diag1_DeleteIndicator { get; set; }
        /// <summary>
        /// Among the clusters, only cluster 1 left-trims its code and its two cluster errors.
        /// Clusters 2 to 10 keep whatever leading spaces the line has.
        /// </summary>
        [FieldFixedLength(7)]
        [FieldTrim(TrimMode.Left)]
        public string Diag1_Code { get; set; }
        [FieldFixedLength(3)]
        [FieldTrim(TrimMode.Left)]
        public string Diag1_ClusterError1 { get; set; }
        [FieldFixedLength(3)]
        [FieldTrim(TrimMode.Left)]
        public string Diag1_ClusterError2 { get; set; }
        /// <summary>
        /// Clusters 2 to 10 repeat cluster 1's seven widths exactly. Adding or removing a cluster
        /// moves CorrectedMedicareId and everything after it by 32 characters.
        /// </summary>
        [FieldFixedLength(2)]
        public string Diag2_ProviderType { get; set; }
        [FieldFixedLength(8)]
        [FieldConverter(ConverterKind.Date, "yyyyMMdd")]
        public DateTime? Diag2_FromDate { get; set; }
        [FieldFixedLength(8)]
        [FieldConverter(ConverterKind.Date, "yyyyMMdd")]
        public DateTime? Diag2_ThruDate { get; set; }
        [FieldFixedLength(1)]
        public string Diag2_DeleteIndicator { get; set; }
        [FieldFixedLength(7)]
        public string Diag2_Code { get; set; }
        [FieldFixedLength(3)]
        public string Diag2_ClusterError1 { get; set; }
        [FieldFixedLength(3)]
        public string Diag2_ClusterError2 { get; set; }
        [FieldFixedLength(2)]
        public string Diag3_ProviderType { get; set; }
        [FieldFixedLength(8)]
        [FieldConverter(ConverterKind.Date, "yyyyMMdd")]
        public DateTime? Diag3_FromDate { get; set; }
        [FieldFixedLength(8)]
        [FieldConverter(ConverterKind.Date, "yyyyMMdd")]
        public DateTime? Diag3_ThruDate { get; set; }
        [FieldFixedLength(1)]
        public string Diag3_DeleteIndicator { get; set; }
        [FieldFixedLength(7)]
        public string Diag3_Code { get; set; }
        [FieldFixedLength(3)]
        public string Diag3_ClusterError1 { get; set; }
        [FieldFixedLength(3)]
        public string Diag3_ClusterError2 { get; set; }
        [FieldFixedLength(2)]
        public string Diag4_ProviderType { get; set; }
        [FieldFixedLength(8)]
        [FieldConverter(ConverterKind.Date, "yyyyMMdd")]
        public DateTime? Diag4_FromDate { get; set; }
        [FieldFixedLength(8)]
        [FieldConverter(ConverterKind.Date, "yyyyMMdd")]
        public DateTime? Diag4_ThruDate { get; set; }
        [FieldFixedLength(1)]
        public string Diag4_DeleteIndicator { get; set; }
        [FieldFixedLength(7)]
        public string Diag4_Code { get; set; }
        [FieldFixedLength(3)]
        public string Diag4_ClusterError1 { get; set; }
        [FieldFixedLength(3)]
        public string Diag4_ClusterError2 { get; set; }
        [FieldFixedLength(2)]
        public string Diag5_ProviderType { get; set; }
        [FieldFixedLength(8)]
        [FieldConverter(ConverterKind.Date, "yyyyMMdd")]
        public DateTime? Diag5_FromDate { get; set; }
        [FieldFixedLength(8)]
        [FieldConverter(ConverterKind.Date, "yyyyMMdd")]
        public DateTime? Diag5_ThruDate { get; set; }
        [FieldFixedLength(1)]
        public string Diag5_DeleteIndicator { get; set; }
        [FieldFixedLength(7)]
        public string Diag5_Code { get; set; }
        [FieldFixedLength(3)]
        public string Diag5_ClusterError1 { get; set; }
        [FieldFixedLength(3)]
        public string Diag5_ClusterError2 { get; set; }
        [FieldFixedLength(2)]
        public string Diag6_ProviderType { get; set; }
        [FieldFixedLength(8)]
        [FieldConverter(ConverterKind.Date, "yyyyMMdd")]
        public DateTime? Diag6_FromDate { get; set; }
        [FieldFixedLength(8)]
        [FieldConverter(ConverterKind.Date, "yyyyMMdd")]
        public DateTime? Diag6_ThruDate { get; set; }
        [FieldFixedLength(1)]
        public string Diag6_DeleteIndicator { get; set; }
        [FieldFixedLength(7)]
        public string Diag6_Code { get; set; }
        [FieldFixedLength(3)]
        public string Diag6_ClusterError1 { get; set; }
        [FieldFixedLength(3)]
        public string Diag6_ClusterError2 { get; set; }
        [FieldFixedLength(2)]
        public string Diag7_ProviderType { get; set; }
        [FieldFixedLength(8)]
        [FieldConverter(ConverterKind.Date, "yyyyMMdd")]
        public DateTime? Diag7_FromDate { get; set; }
        [FieldFixedLength(8)]
        [FieldConverter(ConverterKind.Date, "yyyyMMdd")]
        public DateTime? Diag7_ThruDate { get; set; }
        [FieldFixedLength(1)]
        public string Diag7_DeleteIndicator { get; set; }
        [FieldFixedLength(7)]
        public string Diag7_Code { get; set; }
        [FieldFixedLength(3)]
        public string Diag7_ClusterError1 { get; set; }
        [FieldFixedLength(3)]
        public string Diag7_ClusterError2 { get; set; }
        [FieldFixedLength(2)]
        public string Diag8_ProviderType { get; set; }
        [FieldFixedLength(8)]
        [FieldConverter(ConverterKind.Date, "yyyyMMdd")]
        public DateTime? Diag8_FromDate { get; set; }
        [FieldFixedLength(8)]
        [FieldConverter(ConverterKind.Date, "yyyyMMdd")]
        public DateTime? Diag8_ThruDate { get; set; }
        [FieldFixedLength(1)]
        public string Diag8_DeleteIndicator { get; set; }
        [FieldFixedLength(7)]
        public string Diag8_Code { get; set; }
        [FieldFixedLength(3)]
        public string Diag8_ClusterError1 { get; set; }
        [FieldFixedLength(3)]
        public string Diag8_ClusterError2 { get; set; }
        [FieldFixedLength(2)]
        public string Diag9_ProviderType { get; set; }
        [FieldFixedLength(8)]
        [FieldConverter(ConverterKind.Date, "yyyyMMdd")]
        public DateTime? Diag9_FromDate { get; set; }
        [FieldFixedLength(8)]
        [FieldConverter(ConverterKind.Date, "yyyyMMdd")]
        public DateTime? Diag9_ThruDate { get; set; }
        [FieldFixedLength(1)]
        public string Diag9_DeleteIndicator { get; set; }
        [FieldFixedLength(7)]
        public string Diag9_Code { get; set; }
        [FieldFixedLength(3)]
        public string Diag9_ClusterError1 { get; set; }
        [FieldFixedLength(3)]
        public string Diag9_ClusterError2 { get; set; }
        [FieldFixedLength(2)]
        public string Diag10_ProviderType { get; set; }
        [FieldFixedLength(8)]
        [FieldConverter(ConverterKind.Date, "yyyyMMdd")]
        public DateTime? Diag10_FromDate { get; set; }
        [FieldFixedLength(8)]
        [FieldConverter(ConverterKind.Date, "yyyyMMdd")]
        public DateTime? Diag10_ThruDate { get; set; }
        [FieldFixedLength(1)]
        public string Diag10_DeleteIndicator { get; set; }
        [FieldFixedLength(7)]
        public string Diag10_Code { get; set; }
        [FieldFixedLength(3)]
        public string Diag10_ClusterError1 { get; set; }
        [FieldFixedLength(3)]
        public string Diag10_ClusterError2 { get; set; }
        /// <summary>
        /// Starts at offset 412, directly after the tenth cluster.
        /// </summary>
        [FieldFixedLength(25)]
        public string CorrectedMedicareId { get; set; }
        /// <summary>
        /// Ten pairs of a 1-character code and its 3-character error take 40 characters, offsets
        /// 437 to 476.
        /// </summary>
        [FieldFixedLength(1)]
        public string RiskAssessmentCode1 { get; set; }
        [FieldFixedLength(3)]
        public string RiskAssessmentCodeError1 { get; set; }
        [FieldFixedLength(1)]
        public string RiskAssessmentCode2 { get; set; }
        [FieldFixedLength(3)]
        public string RiskAssessmentCodeError2 { get; set; }
        [FieldFixedLength(1)]
        public string RiskAssessmentCode3 { get; set; }
        [FieldFixedLength(3)]
        public string RiskAssessmentCodeError3 { get; set; }
        [FieldFixedLength(1)]
        public string RiskAssessmentCode4 { get; set; }
        [FieldFixedLength(3)]
        public string RiskAssessmentCodeError4 { get; set; }
        [FieldFixedLength(1)]
        public string RiskAssessmentCode5 { get; set; }
        [FieldFixedLength(3)]
        public string RiskAssessmentCodeError5 { get; set; }
        [FieldFixedLength(1)]
        public string RiskAssessmentCode6 { get; set; }
        [FieldFixedLength(3)]
        public string RiskAssessmentCodeError6 { get; set; }
        [FieldFixedLength(1)]
        public string RiskAssessmentCode7 { get; set; }
        [FieldFixedLength(3)]
        public string RiskAssessmentCodeError7 { get; set; }
        [FieldFixedLength(1)]
        public string RiskAssessmentCode8 { get; set; }
        [FieldFixedLength(3)]
        public string RiskAssessmentCodeError8 { get; set; }
        [FieldFixedLength(1)]
        public string RiskAssessmentCode9 { get; set; }
        [FieldFixedLength(3)]
        public string RiskAssessmentCodeError9 { get; set; }
        [FieldFixedLength(1)]
        public string RiskAssessmentCode10 { get; set; }
        [FieldFixedLength(3)]
        public string RiskAssessmentCodeError10 { get; set; }
        /// <summary>
        /// Covers offsets 477 to 511, bringing the line to 512.
        /// </summary>
        [FieldFixedLength(35)]
        public string Filler { get; set; }
    }

    /// <summary>
    /// 3+7+5+7+490 = 512. The first three widths match BBB's RecordId, SequenceNo and PlanNo.
    /// </summary>
    [FixedLengthRecord]
    public class RapsRecordYYY
    {
        [FieldFixedLength(3)]
        public string RecordId { get; set; } = "YYY";
        [FieldFixedLength(7)]
        public string SequenceNo { get; set; }
        [FieldFixedLength(5)]
        public string PlanNo { get; set; }
        /// <summary>
        /// A count held as text: the caller formats the number, and the library only space-pads it
        /// to seven characters.
        /// </summary>
        [FieldFixedLength(7)]
        public string CCCRecordTotal { get; set; }
        [FieldFixedLength(490)]
        public string Filler { get; set; }
    }

    /// <summary>
    /// 3+6+10+7+486 = 512. RecordId, SubmitterId and FileId have the same widths as in AAA.
    /// </summary>
    [FixedLengthRecord]
    public class RapsRecordZZZ
    {
        [FieldFixedLength(3)]
        public string RecordId { get; set; } = "ZZZ";
        [FieldFixedLength(6)]
        public string SubmitterId { get; set; }
        [FieldFixedLength(10)]
        public string FileId { get; set; }
        /// <summary>
        /// Like CCCRecordTotal, a seven-character text count; any zero padding must come from the
        /// caller.
        /// </summary>
        [FieldFixedLength(7)]
        public string BBBRecordTotal { get; set; }
        [FieldFixedLength(486)]
        public string Filler { get; set; }
    }
}
