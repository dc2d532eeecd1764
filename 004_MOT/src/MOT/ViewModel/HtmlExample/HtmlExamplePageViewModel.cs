/*
 * Builds sample data for an HTML example page: the view model holds five Item objects, each with
 * fixed first and second label text, and adds no menu commands.
 */
namespace MOT.ViewModel.HtmlExample;

using System.Collections.Generic;
using EvviRel.AppBase.Gui.Command;
using EvviRel.AppBase.X;

public class HtmlExamplePageViewModel : XViewModel
{
    public List<Item> List { get; set; }

    public HtmlExamplePageViewModel()
    {
        List = new List<Item>();
        for (var i = 0; i < 5; i++)
        {
            List.Add(new Item());
        }
    }

    public override void AssignMenuCommands(XScreen xcs)
    {
    }
}

public class Item
{
    public string FirstValue { get; set; }
    public string SecondValue { get; set; }

    public Item()
    {
        FirstValue = "First label";
        SecondValue = "Second label";
    }
}
