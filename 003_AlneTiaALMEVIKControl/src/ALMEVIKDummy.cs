/*
 * Stands in for a scan-driven control that could not be found, so the scan cycle still has an
 * object to register and step through. Setup registers it with the IKEDAPControl, which then calls
 * ScanNext, ScanDecide and ScanGetFocus. Each of these raises the matching event when a handler is
 * attached. With no focus handler, it asks the controller to move focus on, so scanning passes
 * over the placeholder. It offers only a settable readout text; help and short text are always
 * null.
 */
using System;
using System.Windows.Forms;

namespace AlneTia.ALMEVIKControl
{
    // KEDARTSImageのようなUserControlが見つからない時に出すダミーのUserControl
    public partial class ALMEVIKDummy : UserControl, IKEDControl
    {
        public event EventHandler GetScanFocus;
        public event EventHandler GetScanNext;
        public event EventHandler GetScanDecide;

        private bool canFocus = true;
        public bool CanFocus
        {
            get
            {
                return canFocus;
            }
            set
            {
                canFocus = value;
            }
        }

        /// <summary>
        /// ScanNext returns this value after any handler has run. It starts true, so scanning
        /// continues unless a caller sets it false.
        /// </summary>
        private bool controlScanning = true;
        public bool ControlScanning
        {
            get
            {
                return controlScanning;
            }
            set
            {
                controlScanning = value;
            }
        }

        protected Form parent;
        protected IKEDAPControl apControl;

        private string readoutText;
        public string ReadoutText
        {
            get
            {
                return readoutText;
            }
            set
            {
                readoutText = value;
            }
        }

        public ALMEVIKDummy()
        {
            InitializeComponent();
        }

        /// <summary>
        /// ScanGetFocus relies on the controller and parent form stored here, so skipping past this
        /// control only works after Setup has run.
        /// </summary>
        public void Setup(Form form, IKEDAPControl apControl)
        {
            parent = form;
            this.apControl = apControl;
            apControl.RegisterControl(parent, this);
        }

        public bool ScanNext()
        {
            if (GetScanNext != null)
            {
                this.GetScanNext(this, EventArgs.Empty);
            }
            return controlScanning;
        }

        public void ScanDecide()
        {
            if (GetScanDecide != null)
            {
                this.GetScanDecide(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// A GetScanFocus handler replaces the skip entirely. Only without one is focus advanced
        /// past this control, and only if Setup stored a controller.
        /// </summary>
        public void ScanGetFocus()
        {
            if (GetScanFocus != null)
            {
                this.GetScanFocus(this, EventArgs.Empty);
            }
            else
            {
                if (apControl != null)
                {
                    apControl.AdvanceControlFocus(parent, this);
                }
            }
        }

        public void ScanLoseFocus()
        {
        }

        public string GetHelpText()
        {
            return null;
        }

        public string GetReadoutText()
        {
            return ReadoutText;
        }

        public string GetShortText()
        {
            return null;
        }

        public void ScanReleaseButton()
        {
        }
    }
}
