/*
 * Pairs a bottom menu entry's type, a public field, with its text.
 */
using System;
namespace Lucy.Core.Common.Models
{
    public class BottomMenu
    {
        public BottomMenuType Type;

        public string Text { get; set; }
    }
}
