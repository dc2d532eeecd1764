/*
 * Extends RelayCommand with a display text, taking the command's Uid and Text from one string
 * pair.
 */
using System;
using AppBase.Gui.Command;

namespace EvviRel.AppBase.Gui.Command;

public class RelayTextCommand : RelayCommand
{
    private string _text;

    public RelayTextCommand(Tuple<string, string> text, HandlerDelegate handler)
        : base(handler)
    {
        // Item1 becomes the Uid and Item2 the Text. A null pair throws here.
        Uid = text.Item1;
        Text = text.Item2;
    }

    public RelayTextCommand(Tuple<string, string> text)
    {
        
    }


    public string Text
    {
        get { return _text; }
        // The setter is private, so only this class can set Text.
        private set { _text = value; }
    }
}
