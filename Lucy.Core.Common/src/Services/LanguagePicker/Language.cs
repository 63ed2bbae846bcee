/*
 * A selection list entry for a language. It pairs its localized name, stored as Title, with the
 * localization property it represents.
 */
using System.Reflection;
using Lucy.Core.Common.Models;

namespace Lucy.Core.Common.Services.LanguagePicker
{
    public class Language : SelectionListItem
    {
        public PropertyInfo PropertyInfo { get; }

        public Language(PropertyInfo propertyInfo, string languageName)
        {
            PropertyInfo = propertyInfo;
            Title = languageName;
        }
    }
}
