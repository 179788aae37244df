using System;
using Aspose.Words.MailMerging;
using Aspose.Words;

namespace msDorralioRender
{
    /// <summary>
    /// Merge callback that puts HTML into fields named with the "msDorralio" prefix; other fields keep
    /// the default plain-text merge.
    /// </summary>
    public class HandleMergeFieldInsertHtml : IFieldMergingCallback
    {
        void IFieldMergingCallback.FieldMerging ( FieldMergingArgs e )
        {
            if ( e.DocumentFieldName.StartsWith ( "msDorralio" ) )
            {
                DocumentBuilder builder = new DocumentBuilder ( e.Document );
                builder.MoveToMergeField ( e.DocumentFieldName );
                // The field value must be a string of HTML; a non-string value makes the cast
                // throw.
                builder.InsertHtml ( (string)e.FieldValue );
                // The HTML is in already, so the merge itself inserts no text.
                e.Text = "";
            }
        }

        /// <summary>
        /// Image fields get no special handling.
        /// </summary>
        void IFieldMergingCallback.ImageFieldMerging ( ImageFieldMergingArgs e )
        {
        }
    }
}
