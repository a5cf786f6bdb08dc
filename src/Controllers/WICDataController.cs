/*
 * Base for controllers tied to one card file. Read and Update are fixed sequences: first select
 * the file, then request read or update access, then run the subclass's DoRead or DoUpdate, then
 * call an empty post hook. Subclasses supply the field storage and access through the abstract
 * members. The interface methods forward to those abstract members.
 */
namespace RentaRa.WICReader.Controllers
{
    internal abstract class WICDataController : IWICDataController
    {
        private File wicFile;

        public WICDataController(File wicFile)
        {
            this.wicFile = wicFile;
        }

        public void Read(WicReader wicReader)
        {
            // The select-and-access step must come first, because DoRead works on whichever file
            // is currently selected. Read command errors also report the selected EF.
            this.PreRead(wicReader);
            this.DoRead(wicReader);
            this.PostRead();
        }
        protected abstract void DoRead(WicReader wicReader);

        public string FileName
        {
            get { return wicFile.FileName; }
        }

        public File File
        {
            get { return wicFile; }
        }

        protected virtual void PreRead(WicReader wicReader)
        {
            this.SetFile(wicReader);
            wicReader.AccessForRead(this.wicFile);
        }

        protected virtual void PostRead()
        {
        }

        public virtual void Update(WicReader wicReader)
        {
            // Same order as Read, with update access requested instead of read access.
            this.PreUpdate(wicReader);
            this.DoUpdate(wicReader);
            this.PostUpdate();
        }
        protected abstract void DoUpdate(WicReader wicReader);

        protected virtual void PreUpdate(WicReader wicReader)
        {
            this.SetFile(wicReader);
            wicReader.AccessForUpdate(this.wicFile);
        }

        protected virtual void PostUpdate()
        {
        }

        protected void SetFile(WicReader wicReader)
        {
            // Selects the file by its numeric id, cast to FILEID.
            wicReader.SelectFile((FILEID)this.wicFile.FileId);
        }

        public abstract void SetFieldValue(string fieldName, string fieldValue);

        public abstract string GetFieldValue(string fieldName);

        public abstract void Clear();
        
        public abstract void Copy(WICDataController dataController);
        
        public abstract bool HasChanges();

        public abstract bool FieldModified(string fieldName);

        /// <summary>
        /// Explicit interface members forward to the abstract methods, so the subclass's behaviour
        /// is used for both.
        /// </summary>
        bool IWICDataController.FieldChanged(string fieldName)
        {
            return FieldModified(fieldName);
        }

        string IWICDataController.FieldValue(string fieldName)
        {
            return GetFieldValue(fieldName);
        }


    }
}
