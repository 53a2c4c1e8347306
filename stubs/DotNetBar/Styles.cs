// Stand-in for the DotNetBar control suite: the style holders its callers write. They only change
// colours, borders and corners of the original look, so they are stored and not drawn.
using System.Drawing;

namespace DevComponents.DotNetBar
{
    /// <summary>A colour given directly or as a part of the colour scheme.</summary>
    public class ColorSlot
    {
        public Color Color { get; set; }
        public eColorSchemePart ColorSchemePart { get; set; }
    }

    /// <summary>Style of PanelEx and TabControlPanel.</summary>
    public class PanelStyle
    {
        public ColorSlot BackColor1 { get; } = new ColorSlot();
        public ColorSlot BackColor2 { get; } = new ColorSlot();
        public ColorSlot BorderColor { get; } = new ColorSlot();
        public ColorSlot ForeColor { get; } = new ColorSlot();
        public eBorderType Border { get; set; }
        public eBorderSide BorderSide { get; set; }
        public int GradientAngle { get; set; }
        public StringAlignment Alignment { get; set; }
    }

    /// <summary>Style of text boxes, list views, item containers and GroupPanel.</summary>
    public class BoxStyle
    {
        public string Class { get; set; } = "";
        public eColorSchemePart BackColorSchemePart { get; set; }
        public eColorSchemePart BackColor2SchemePart { get; set; }
        public int BackColorGradientAngle { get; set; }
        public eStyleBorderType BorderBottom { get; set; }
        public eStyleBorderType BorderLeft { get; set; }
        public eStyleBorderType BorderRight { get; set; }
        public eStyleBorderType BorderTop { get; set; }
        public int BorderBottomWidth { get; set; }
        public int BorderLeftWidth { get; set; }
        public int BorderRightWidth { get; set; }
        public int BorderTopWidth { get; set; }
        public eColorSchemePart BorderColorSchemePart { get; set; }
        public int CornerDiameter { get; set; }
        public eCornerType CornerType { get; set; }
        public eStyleTextAlignment TextAlignment { get; set; }
        public eStyleTextAlignment TextLineAlignment { get; set; }
        public eColorSchemePart TextColorSchemePart { get; set; }
    }

    /// <summary>Texts of the ribbon's own menus; QatCustomizeMenuLabel heads the quick access
    /// toolbar's customize menu.</summary>
    public class RibbonSystemText
    {
        public string MaximizeRibbonText { get; set; } = "";
        public string MinimizeRibbonText { get; set; } = "";
        public string QatAddItemText { get; set; } = "";
        public string QatCustomizeMenuLabel { get; set; } = "";
        public string QatCustomizeText { get; set; } = "";
        public string QatDialogAddButton { get; set; } = "";
        public string QatDialogCancelButton { get; set; } = "";
        public string QatDialogCaption { get; set; } = "";
        public string QatDialogCategoriesLabel { get; set; } = "";
        public string QatDialogOkButton { get; set; } = "";
        public string QatDialogPlacementCheckbox { get; set; } = "";
        public string QatDialogRemoveButton { get; set; } = "";
        public string QatPlaceAboveRibbonText { get; set; } = "";
        public string QatPlaceBelowRibbonText { get; set; } = "";
        public string QatRemoveItemText { get; set; } = "";
    }
}
