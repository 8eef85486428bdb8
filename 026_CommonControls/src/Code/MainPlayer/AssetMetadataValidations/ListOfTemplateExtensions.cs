/*
 * Replaces a template in a list by identity: online templates are matched on their online data id,
 * any other template on its path, and the match test is passed to the Replace extension together
 * with the new template.
 */
using IXVELIO.DataTypeHandle;
using System;
using System.Collections.Generic;

namespace CommonControls.Code.MainPlayer.AssetMetadataValidations
{
    public static class ListOfTemplateExtensions
    {
        public static void ReplaceTemplate(this IList<Template> self, Template template)
        {
            OnlineTemplate onlineTemplate = template as OnlineTemplate;
            if (onlineTemplate != null)
            {
                // An online template without data is left out entirely; no list call is made.
                if (onlineTemplate.onlineData == null) return;

                self.Replace(template, (item, idx) => {
                    OnlineTemplate comparison = item as OnlineTemplate;
                    return comparison != null && comparison.onlineData != null && comparison.onlineData.id == onlineTemplate.onlineData.id;
                });
            }
            else
            {
                self.Replace(template, (item, idx) => {
                    return item.path == template.path;
                });
            }
        }
    }
}
