/*
 * Hosts a TreeViewEx filled entirely from an ITreeControlProvider. LoadData saves which nodes are
 * expanded and which is selected, rebuilds the whole tree from the provider's root and children,
 * then restores expansion and selection by matching the provider's unique values. Key presses and
 * right-click context menus are passed on to the provider, and the tree is kept filling the client
 * area below its top offset.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;

namespace ME.WinForm
{
	/// <summary>
	/// Summary description for TreeControl.
	/// </summary>
	public class TreeControl : System.Windows.Forms.UserControl, ITreeViewNotify
	{
		private TreeViewEx treeView;

		public TreeNode SelectedNode
		{
			get
			{
				return treeView.SelectedNode;
			}
		}
		/// <summary>
		/// Returns Tag for the selected node or null.
		/// </summary>
		public object SelectedTag
		{
			get
			{
				TreeNode node = treeView.SelectedNode;
				if( node != null)
					return node.Tag;
				return null;
			}
		}
        private ITreeControlProvider provider = null;
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public TreeControl()
		{
			InitializeComponent();
			
			// Gives the tree view this control, whose NotifyOnKeyPress forwards key presses to the
			// provider once one is loaded.
			treeView.Provider = this;
		}

		public void LoadData( ITreeControlProvider provider)
		{
			// The new provider is stored first, so the old nodes' expansion and selection are read
			// through its GetUniqueValue.
			this.provider = provider;
			SortedList arrExpandedNodes = new SortedList();
			GetExpandedNodes( treeView.Nodes, arrExpandedNodes);

			// The selection is kept as a unique value because Clear discards the node objects.
			ValueType selectedObjID = (SelectedNode != null) ? provider.GetUniqueValue( SelectedNode) : null;

			treeView.Nodes.Clear();
			
			object root = provider.GetRoot();
			if( root != null)
			{
				TreeNode tnRoot = new TreeNode( provider.GetName( root));
				tnRoot.Tag = root;
				treeView.Nodes.Add( tnRoot);
				// Every level is loaded at once, so SetExpandedNodes can reach nodes at any depth.
				AddNextLevelKids( tnRoot, root);

				// The root is expanded afterwards in every case, even on a first load when nothing
				// was saved.
				SetExpandedNodes( treeView.Nodes, arrExpandedNodes);

				tnRoot.Expand();
			}
			
			// If no rebuilt node matches the saved value, SelectedNode is not set.
			if( selectedObjID != null)
			{
				TreeNode nodeSel;
				foreach( TreeNode node in treeView.Nodes)
				{
					nodeSel = FindNodeByUniqueID( node, selectedObjID);
					if( nodeSel != null)
					{
						treeView.SelectedNode = nodeSel;
						break;
					}
				}				
			}
		}

		public bool NotifyOnKeyPress(KeyPressEventArgs e)
		{
			if( provider != null)
				return provider.NotifyKeyPress(e);
			return false;
		}

		TreeNode FindNodeByUniqueID( TreeNode node, ValueType nodeID)
		{
			ValueType thisID = provider.GetUniqueValue(node);
			// Equals compares boxed values by value, so two separately boxed ints of 5 match.
			if( thisID.Equals(nodeID))
				return node;
			
			TreeNode foundNode;
			foreach( TreeNode nodeChild in node.Nodes)
			{
				foundNode = FindNodeByUniqueID( nodeChild, nodeID);
				if( foundNode != null)
					return foundNode;
			}
			return null;
		}
		void AddNextLevelKids( TreeNode nodeParent, object parent)
		{
			object[] arrKids = provider.GetKids( parent);
			object kid;
			TreeNode newNode;
			for( int i=0 ; i<arrKids.Length ; i++)
			{
				kid = arrKids[i];
				newNode = new TreeNode();
				newNode.Text = provider.GetName( kid);
				newNode.Tag = kid;
				nodeParent.Nodes.Add( newNode);
				AddNextLevelKids( newNode, kid);
			}
		}

		/// <summary>
		/// Collapsed nodes are skipped with their whole subtree, so an expanded child under a
		/// collapsed parent is not remembered.
		/// </summary>
		void GetExpandedNodes( TreeNodeCollection nodes, SortedList arrExpandedNodes)
		{
			ValueType uniqueVal;
			foreach( TreeNode node in nodes)
			{
				if( !node.IsExpanded)
				{
					continue;
				}
				uniqueVal = provider.GetUniqueValue( node);
				// The SortedList serves as a set: assigning through the indexer overwrites
				// duplicates, but all keys must be comparable with one another.
				arrExpandedNodes[uniqueVal] = uniqueVal;
				GetExpandedNodes( node.Nodes, arrExpandedNodes);
			}
		}
		void SetExpandedNodes( TreeNodeCollection nodes, SortedList arrExpandedNodes)
		{
			ValueType uniqueVal;
			foreach( TreeNode node in nodes)
			{
				uniqueVal = provider.GetUniqueValue( node);
				// Only nodes that were saved as expanded are descended into, mirroring
				// GetExpandedNodes.
				if( arrExpandedNodes.ContainsKey( uniqueVal))
				{
					node.Expand();			
					SetExpandedNodes( node.Nodes, arrExpandedNodes);
				}
			}
		}
		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.treeView = new TreeViewEx();
			this.SuspendLayout();
			// 
			// treeView
			// 
			this.treeView.ImageIndex = -1;
			this.treeView.Location = new System.Drawing.Point(0, 0);
			this.treeView.Name = "treeView";
			this.treeView.SelectedImageIndex = -1;
			this.treeView.Size = new System.Drawing.Size(184, 176);
			this.treeView.TabIndex = 0;
			this.treeView.MouseUp += new System.Windows.Forms.MouseEventHandler(this.treeView_MouseUp);
			this.Controls.Add(this.treeView);
			this.Name = "TreeControl";
			this.Size = new System.Drawing.Size(184, 176);
			this.ResumeLayout(false);		

		}
		#endregion

		protected override void OnSizeChanged(EventArgs e)
		{
			int nTop = treeView.Location.Y;
			int nHeight = this.ClientSize.Height-nTop;
			
			// With the designer's size of 184 by 176 and a top of 0, the tree covers all 184 by
			// 176 pixels.
			treeView.SetBounds( 0, nTop, this.ClientSize.Width, nHeight);
			
			base.OnSizeChanged (e);
		}

		private void treeView_MouseUp(object sender, MouseEventArgs e)
		{
			if( e.Button == MouseButtons.Right)
			{
				Point pt = new Point( e.X, e.Y);
				TreeNode nodeSel = treeView.GetNodeAt( pt);
				if( nodeSel != null)
				{
					//select it
					TreeNode oldSel = treeView.SelectedNode;
					// The clicked node is selected before the menu is requested, so SelectedTag
					// reports it.
					treeView.SelectedNode = nodeSel;
					
					ContextMenu cm = provider.GetContextMenu( nodeSel);
					if( cm != null)
						cm.Show( treeView, pt);
				}
			}
		}
	}
}
