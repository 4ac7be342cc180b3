/*
 * Stand-in for Telerik's GridViewRow: a grid row holding its item.
 */
using System.Windows.Controls;

namespace Telerik.Windows.Controls.GridView;

public class GridViewRow : DataGridRow
{
}
