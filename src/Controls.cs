/*
 * Plain data holders for window and control settings, plus a form model made of regions.
 * NetSetWindow adds colors and font to a named rectangle, and NetSetAttribute adds content,
 * navigation strings and item lists on top of that. PfvForm holds PfvRegion entries, and each
 * region holds lists of buttons, list boxes, list views and check boxes. Lookups scan these lists
 * in order and return the first match, or null.
 */
using System.Windows.Forms;
using System.Drawing;
using System.Collections.Generic;

namespace netset
{
	public class Controls : Form
	{
		public Controls()
		{
		}
	}
	public class NetSetRect
	{
		public string Name;
		public string Title;
		public int x;
		public int y;
		public int Width;
		public int Height;
	}
	public class NetSetWindow : NetSetRect
	{
		public Color Foreground;
		public Color Background;
		public string FontFamily;
		public float FontSize;
		/// <summary>
		/// Copies every field of win onto this instance. The Color values are copied as structs,
		/// and the strings are shared by reference.
		/// </summary>
		public void copy(NetSetWindow win)
		{
			Name = win.Name;
			Title = win.Title;
			x = win.x;
			y = win.y;
			Width = win.Width;
			Height = win.Height;
			Foreground = win.Foreground;
			Background = win.Background;
			FontFamily = win.FontFamily;
			FontSize = win.FontSize;
		}
	}
	public class ComboboxItem
	{
		public string Text { get; set; }
		public string Name { get; set; }
		/// <summary>
		/// A ComboBox shows items through ToString, so only Text is displayed while Name travels
		/// with the item.
		/// </summary>
		public override string ToString()
		{
			return Text;
		}
	}
	public class NetSetAttribute : NetSetWindow
	{
		public string Content;
		public string Next;
		public string Fail;
		public string Command;
		public string Source;
		public string Visibility;
		public string Item;
		public string Src;
		public string Dest;
		public int SelIdx;
		public List<string> Items;
		public List<string> Names;
		public bool Check;
		public List<string> AppSel;
		public NetSetAttribute()
		{
			Items = new List<string>();
			Names = new List<string>();
			AppSel = new List<string>();
		}
		/// <summary>
		/// Resets only the fields listed here; Name, geometry, colors, font, Item, Src and Dest
		/// keep their values. The lists are emptied in place rather than replaced, so any other
		/// holder of these list references also sees them empty.
		/// </summary>
		public void Clear()
		{
			Content = "";
			Next = "";
			Fail ="";
			Command ="";
			Source = "";
			Visibility = "";
			SelIdx = 0;
			Items.Clear();
			Names.Clear();
			Check = false;
			AppSel.Clear();
		}
	}
	public class PfvButton
	{
		public string Name;
		public string Title;
		public string Next;
		public string Fail;
		public string Command;
		public string Content;
	}
	public class PfvRegion : Form
	{
		public string region;
		public string oslang;
		public List<PfvButton> Buttons;
		public List<PfvListBox> ListBoxs;
		public List<PfvListView> ListViews;
		public List<PfvCheckBox> CheckBoxs;
		public PfvRegion()
		{
			Buttons = new List<PfvButton>();
			ListBoxs = new List<PfvListBox>();
			ListViews = new List<PfvListView>();
			CheckBoxs = new List<PfvCheckBox>();
		}
		/// <summary>
		/// Names are compared by exact string equality. With duplicate names, the earliest added
		/// box wins.
		/// </summary>
		public PfvCheckBox CheckBoxsFind(string name)
		{
			foreach (PfvCheckBox box in CheckBoxs)
			{
				if (box.Name == name)
					return box;
			}
			return null;
		}
	}
	public class PfvListBox : Form
	{
	}
	public class PfvListView : ListView
	{
	}
	public class PfvCheckBox
	{
		public string Name;
		public string Src;
		public string Dest;
		public string Next;
		public string Command;
		public string Fail;
	}
	public class AppSelect
	{
		public string Name;
		public bool check;
		public string Command;
		public string Next;
		public string Fail;
	}
	public class PfvForm
	{
		public string WindowName;
		public List<PfvRegion> RegionList;
		public PfvForm()
		{
			RegionList = new List<PfvRegion>();
		}
		/// <summary>
		/// Throws when RegionList is empty, because the index becomes 0 - 1 = -1.
		/// </summary>
		public PfvRegion GetLastRegion()
		{
			return RegionList[RegionList.Count - 1];
		}
		/// <summary>
		/// Returns the first region whose oslang matches exactly, or null if none matches.
		/// </summary>
		public PfvRegion GetOslang(string oslang)
		{
			foreach (PfvRegion reg in RegionList)
			{
				if (reg.oslang == oslang)
					return reg;
			}
			return null;
		}
		public PfvRegion GetRegion(string region)
		{
			foreach (PfvRegion reg in RegionList)
			{
				if (reg.region == region)
					return reg;
			}
			return null;
		}
	}
}
