using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Lays its children out as a grid that fills the panel. Uniform makes a square grid big enough
/// for every child; FixedColumns keeps the column count and adds rows as needed. Children go left
/// to right, then top to bottom.
/// </summary>
public class FlexibleGridLayout : LayoutGroup
{
    public enum FitType { Uniform, FixedColumns }

    public FitType fitType;
    public int rows;
    public int columns;

    public override void CalculateLayoutInputHorizontal()
    {
        base.CalculateLayoutInputHorizontal();

        if (fitType == FitType.Uniform)
        {
            rows = columns = Mathf.CeilToInt(Mathf.Sqrt(rectChildren.Count));
        }
        else
        {
            rows = Mathf.CeilToInt(rectChildren.Count / (float)columns);
        }

        float cellWidth = rectTransform.rect.width / columns;
        float cellHeight = rectTransform.rect.height / rows;

        for (int i = 0; i < rectChildren.Count; i++)
        {
            SetChildAlongAxis(rectChildren[i], 0, cellWidth * (i % columns), cellWidth);
            SetChildAlongAxis(rectChildren[i], 1, cellHeight * (i / columns), cellHeight);
        }
    }

    public override void CalculateLayoutInputVertical()
    {
    }

    public override void SetLayoutHorizontal()
    {
    }

    public override void SetLayoutVertical()
    {
    }
}
