using System.Windows.Forms;

namespace ME.WinForm
{
	/// <summary>
	/// Zdroj dat pro TreeControl: koren, deti, texty uzlu, kontextove menu a klavesy.
	/// </summary>
	public interface ITreeControlProvider
	{
		System.ValueType GetUniqueValue(TreeNode node);
		object GetRoot();
		object[] GetKids(object parent);
		string GetName(object obj);
		ContextMenu GetContextMenu(TreeNode node);
		bool NotifyKeyPress(KeyPressEventArgs e);
	}

	/// <summary>
	/// Prijemce stisku klaves z TreeViewEx; true znamena, ze klavesu zpracoval.
	/// </summary>
	public interface ITreeViewNotify
	{
		bool NotifyOnKeyPress(KeyPressEventArgs e);
	}

	/// <summary>
	/// Data uzlu stromu FormFullTreeView.
	/// </summary>
	public interface IDataObjectTreeBase
	{
		int ID { get; }
		object[] KidsObjArray { get; }
		string Nazev { get; }
	}
}
