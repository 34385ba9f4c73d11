/*
 * Bindable employee entry whose Name, ID and Color setters raise PropertyChanged. Image is a plain
 * property, and changes to it are not announced.
 */
using System.ComponentModel;

namespace IxriRex.Models
{
	public class Employees : INotifyPropertyChanged
	{
		string name;
		/// <summary>
		/// Typed as object, so any key type can be stored.
		/// </summary>
		object id;
		Microsoft.Maui.Graphics.Color color;

		public string Name
		{
			get { return name; }
			set
			{
				name = value;
				OnPropertyChanged("Name");
			}
		}

		public object ID
		{
			get { return id; }
			set
			{
				id = value;
				OnPropertyChanged("ID");
			}
		}

		public Microsoft.Maui.Graphics.Color Color
		{
			get { return color; }
			set
			{
				color = value;
				OnPropertyChanged("Color");
			}
		}

		public string Image { get; set; }

		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// Virtual so that a subclass can add its own behaviour when a property changes.
		/// </summary>
		protected virtual void OnPropertyChanged(string propertyName)
		{
			if (PropertyChanged != null)
				PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
		}
	}
}
