using System.Collections.Generic;
using System.Xml.Serialization;

namespace DorsaLia
{
    // The downloaded and embedded XML files, read with XmlSerializer.
    /// <summary>
    /// config/lista_updater.xml: the newest version of the program and where its setup is.
    /// </summary>
    public class lista
    {
        public listaApplication_Installer Application_Installer;
    }

    public class listaApplication_Installer
    {
        public string version;
        public string url;
    }

    /// <summary>
    /// partners/isv.xml: up to ten partner positions.
    /// </summary>
    public class isv
    {
        public isvPosition isv_position_1;
        public isvPosition isv_position_2;
        public isvPosition isv_position_3;
        public isvPosition isv_position_4;
        public isvPosition isv_position_5;
        public isvPosition isv_position_6;
        public isvPosition isv_position_7;
        public isvPosition isv_position_8;
        public isvPosition isv_position_9;
        public isvPosition isv_position_10;
    }

    /// <summary>
    /// active is "yes" for a shown partner, type "sed" for one shown with self-encrypting drives only,
    /// info the partner's folder on the server.
    /// </summary>
    public class isvPosition
    {
        public string active;
        public string type;
        public string info;
    }

    /// <summary>
    /// chat/chat.xml: one chat address per language.
    /// </summary>
    public class chats
    {
        [XmlElement("chat")]
        public List<chatsChat> chat;
    }

    public class chatsChat
    {
        [XmlAttribute]
        public string name;
        [XmlText]
        public string chat_Text;
    }

    /// <summary>
    /// email/email.xml: one address to ask a question per language.
    /// </summary>
    public class emails
    {
        [XmlElement("email")]
        public List<emailsEmail> email;
    }

    public class emailsEmail
    {
        [XmlAttribute]
        public string name;
        [XmlText]
        public string email_Text;
    }

    /// <summary>
    /// usb_config.xml: the models for which a path, named by usbDisabledRow, is turned off.
    /// </summary>
    public class usbConfig
    {
        [XmlElement("model")]
        public List<usbConfigModel> model;
    }

    public class usbConfigModel
    {
        public usbConfigModelUsbDisabledRow usbDisabledRow;
        [XmlText]
        public string model_Text;
    }

    public class usbConfigModelUsbDisabledRow
    {
        [XmlAttribute]
        public string name;
    }
}
