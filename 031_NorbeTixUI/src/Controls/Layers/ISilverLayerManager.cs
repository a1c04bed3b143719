/*
 * Manages layers in named groups: adding one returns a layer id, which is the id that removal
 * takes.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls.Primitives;

namespace NorbeTix.UI.Controls.Layers
{
	public interface ISilverLayerManager
	{
		string AddLayer( string layerGroupId, SilverLayer layer );

		void RemoveLayer( string layerId );

		IEnumerable<SilverLayer> GetLayers( string layerGroupId );

		/// <summary>
		/// Reports whether the given layer is the top one.
		/// </summary>
		bool IsTopLevel( SilverLayer layer );

		void LockPortal();
		
		event EventHandler ShouldShowInlinePageDesigner;

		void InvokeShouldShowInlinePageDesigner();
	}
}
