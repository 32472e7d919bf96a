/*
 * Dialog models for adding or editing a database query, identified by a key name and its query
 * text. Clone passes both through the constructor and copies DialogResult. The add and edit
 * subclasses hold no extra state and only mark which action is being performed.
 */
using Framework.UI;

namespace DataLinkConfiguration
{
    public class QueryDialogModel : DialogModel
    {
        /// <summary>
        /// Both arguments are stored exactly as given; there is no null or empty check.
        /// </summary>
        public QueryDialogModel(string key, string query)
        {
            Key = key;
            Query = query;
        }

        public string Key { get; set; }
        public string Query { get; set; }

        public override object Clone()
        {
            return new QueryDialogModel(Key, Query)
            {
                DialogResult = DialogResult
            };
        }
    }

    public class AddQueryDialogModel : QueryDialogModel
    {
        public AddQueryDialogModel(string key, string query) : base(key, query)
        {
        }

        public override object Clone()
        {
            return new AddQueryDialogModel(Key, Query)
            {
                DialogResult = DialogResult
            };
        }
    }

    public class EditQueryDialogModel : QueryDialogModel
    {
        public EditQueryDialogModel(string key, string query) : base(key, query)
        {
        }

        public override object Clone()
        {
            return new EditQueryDialogModel(Key, Query)
            {
                DialogResult = DialogResult
            };
        }
    }
}
