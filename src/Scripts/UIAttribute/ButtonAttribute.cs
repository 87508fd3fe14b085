using UnityEngine;

namespace Jalriren.SceneController
{
	/// <summary>
	/// An attribute that can be applied to fields to be displayed as a button in the inspector of the class.
	/// </summary>
	[System.AttributeUsage(System.AttributeTargets.Field, Inherited = true, AllowMultiple = true)]
	public sealed class ButtonAttribute : PropertyAttribute
	{
		/// <summary>
		/// The name of the method that will be called on button press.
		/// Assumes that the method is within the same class as the field to which this attribute has been applied.
		/// </summary>
		public string Function { get; private set; }

		/// <summary>
		/// The name of the button.
		/// </summary>
		public string Name { get; private set; }

		/// <summary>
		/// The parameters of the method that is to be called.
		/// </summary>
		public object[] Parameters { get; private set; }

		/// <summary>
		/// With no extra arguments, parameters is an empty array, not null. AllowMultiple lets one
		/// field carry several buttons.
		/// </summary>
		public ButtonAttribute(string function, string name, params object[] parameters)
		{
			this.Function = function;
			this.Name = name;
			this.Parameters = parameters;
		}
	}
}
