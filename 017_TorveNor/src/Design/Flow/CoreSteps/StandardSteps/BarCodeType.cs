/*
 * Barcode symbologies a step can target, led by four group selections that carry Description text,
 * followed by single types in alphabetical order.
 */
using System.ComponentModel;

namespace TorveNor.Design.Flow.CoreSteps.StandardSteps
{
    public enum BarCodeType
    {
        [Description("All Barcode Types")]
        AllSupportedTypes,
        [Description("Most Common Barcode Types")]
        MostCommonTypes,
        [Description("All 1.5D Postal Barcode Types")]
        PostalTypes,
        [Description("All 1D Barcode Types")]
        Types1D,
        /// <summary>
        /// Members have implicit values, so inserting one here shifts the number of every member
        /// after it.
        /// </summary>
        AustralianPosteParcel,
        AustraliaPost,
        Aztec,
        Codabar,
        CodablockF,
        Code11,
        Code128,
        Code16K,
        Code32,
        Code39Extended,
        Code39Standard,
        Code93Extended,
        Code93Standard,
        CompactPdf417,
        DatabarExpanded,
        DatabarExpandedStacked,
        DatabarLimited,
        DatabarOmniDirectional,
        DatabarStacked,
        DatabarStackedOmniDirectional,
        DatabarTruncated,
        DataLogic2of5,
        DataMatrix,
        DeutschePostIdentcode,
        DeutschePostLeitcode,
        DotCode,
        DutchKIX,
        EAN13,
        EAN14,
        EAN8,
        GS1Code128,
        GS1DataMatrix,
        GS1QR,
        IATA2of5,
        Interleaved2of5,
        ISBN,
        ISMN,
        ISSN,
        ItalianPost25,
        ITF14,
        ITF6,
        MacroPdf417,
        Matrix2of5,
        MaxiCode,
        MicrE13B,
        MicroPdf417,
        MicroQR,
        MSI,
        /// <summary>
        /// None sits in alphabetical order rather than first, so its value is 52 and
        /// default(BarCodeType) is AllSupportedTypes, not None.
        /// </summary>
        [Description("None (Unspecified)")]
        None,
        OneCode,
        OPC,
        PatchCode,
        Pdf417,
        Pharmacode,
        Planet,
        Postnet,
        PZN,
        QR,
        RM4SCC,
        SCC14,
        SSCC18,
        Standard2of5,
        Supplement,
        SwissPostParcel,
        UPCA,
        UPCE,
        VIN
    }
}
