using UnityEngine;


namespace Prinovio

{
	///<summary> TableViewCells are the views that a TableView displays in its list.
	/// 
	/// </summary>
	public class TableViewCell : MonoBehaviour
	{
		/// <summary>
		/// Defaults to the concrete subclass name; override to share one identifier.
		/// </summary>
		public virtual string reuseIdentifier
		{
			get
			{ 
				return GetType().Name;	
			}
		}


	}



}
