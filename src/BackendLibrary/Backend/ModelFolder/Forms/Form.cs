/*
 * Data shapes for a form sent by the server: each field has an id, a title, a required flag and
 * the answer the user entered, and SubmitFormTask posts that answer back by id.
 */
using System.Collections.Generic;

namespace BackendLibrary.Backend.ModelFolder.Forms
{
    public class Form
    {
        public List<FormField> Fields { get; set; }
    }

    public class FormField
    {
        public int Id { get; set; }
        public string Title { get; set; }
        public bool Required { get; set; }
        public string EnteredAnswer { get; set; }
    }

    public enum WhenShow
    {
        Default
    }
}
