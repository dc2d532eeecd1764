/*
 * Holds one required-material entry for display: a required material, an optional suggested
 * material, a list of bin-and-quantity strings and a flag for showing that list. Each setter goes
 * through SetProperty with the property's name, so bound views are notified of changes.
 */
using MOT.Communication.Datatypes.Task;
using EvviRel.AppBase.Model;
using System.Collections.Generic;
using EvveTra.Communication.Datatypes.Task;

public class InfoRequiredMaterial : BindableBase
{
	private bool _showBinList;

	private MTaskRequiredMaterial _requiredMaterial;

	private MWCTaskSuggestedMaterial _suggestedMaterial;

	private List<string> _binAndQty;

	public bool ShowBinList
	{
		get
		{
			return _showBinList;
		}
		set
		{
			SetProperty(ref _showBinList, value, "ShowBinList");
		}
	}

	public MTaskRequiredMaterial RequiredMaterial
	{
		get
		{
			return _requiredMaterial;
		}
		set
		{
			SetProperty(ref _requiredMaterial, value, "RequiredMaterial");
		}
	}

	public MWCTaskSuggestedMaterial SuggestedMaterial
	{
		get
		{
			return _suggestedMaterial;
		}
		set
		{
			SetProperty(ref _suggestedMaterial, value, "SuggestedMaterial");
		}
	}

	/// <summary>
	/// Only replacing the whole list raises a notification; adding to or removing from the existing
	/// list does not pass through SetProperty.
	/// </summary>
	public List<string> BinAndQty
	{
		get
		{
			return _binAndQty;
		}
		set
		{
			SetProperty(ref _binAndQty, value, "BinAndQty");
		}
	}
}
