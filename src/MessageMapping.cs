/*
 * Maps message type names to the classes that handle them, using one lazily created instance whose
 * constructor fills a fixed table of nineteen name-to-type entries. Callers pass a name and get
 * the Type back, and the table never changes after it is built.
 */
using System;
using System.Collections.Generic;


public class MessageMapping {
  Dictionary<string, Type> messageMapping;

  static MessageMapping _singleton;
  MessageMapping() {
    messageMapping = new Dictionary<string, Type>();
    messageMapping.Add("FirstDiveIn", typeof(MOFirstDiveIn));
    messageMapping.Add("LoginSuccess", typeof(MOLoginSuccess));
    messageMapping.Add("GuestLogin", typeof(MOGuestLogin));
    messageMapping.Add("GiftReceived", typeof(MOGiftReceived));
    messageMapping.Add("FacebookStory", typeof(MOFacebookStory));
    messageMapping.Add("SpherePurchased", typeof(MOSpherePurchase));
    messageMapping.Add("GalleryIntro", typeof(MOGalleryIntro));
    messageMapping.Add("ElneDexIntro", typeof(MOElneDexIntro));
    messageMapping.Add("RegisterPrompt", typeof(MORegisterPrompt));
    messageMapping.Add("PurchasePrompt", typeof(MOPurchasePrompt));
    messageMapping.Add("InviteSent", typeof(MOInviteSent));
    messageMapping.Add("ProUpgrade", typeof(MOProUpgrade));
    messageMapping.Add("ProUpgradeSuccess", typeof(MOProUpgradeSuccess));
    messageMapping.Add("NewRelease", typeof(MONewRelease));
    messageMapping.Add("UniqueRoamerArrival", typeof(MOUniqueRoamerArrival));
    messageMapping.Add("SmallMessage", typeof(MOSmallMessage));
    messageMapping.Add("WorldOceanDay", typeof(MOWorldOceanDay));
    messageMapping.Add("TextOnlyFade", typeof(MOTextOnlyFade));
    messageMapping.Add("Tutorial", typeof(MOTutorial));
  }

  static MessageMapping singleton {
    get {
      // The instance is built on first lookup, and every later call reuses the same table.
      if (_singleton == null) {
        _singleton = new MessageMapping();
      }
      return _singleton;
    }
  }

  static public Type GetMessageHandlerType(string messageType) {
    // The lookup uses the dictionary indexer with the default case-sensitive comparer. An unknown
    // or differently cased name throws KeyNotFoundException instead of returning null.
    return singleton.messageMapping[messageType];
  }
}
