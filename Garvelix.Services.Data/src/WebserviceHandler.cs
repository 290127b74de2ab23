/*
 * Provides the application's character, prop, texture, sound, animation, preset and content-pack
 * data, and makes web service calls for version checks, login, online prop and set lists, render
 * pricing and licence activation, all through one ApplicationService client. Each catalogue getter
 * builds its list once from a cached service data object, stores it in a field and returns that
 * same list afterwards; it returns null while the source object is null. The Check methods fetch
 * online props, sets, content packs and payment data on demand and skip the call once
 * m_IsWebServiceAvailable has turned false after a failure; only Login and Logout set it back to
 * true. Most service calls catch exceptions, log them through the native appLog and return null,
 * zero, false, -1 or an empty string instead. The light and effect lists are fixed static tables
 * shared by every instance.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using Garvelix.Services.Data;
using System.Net;
using Garvelix.Services.Data.Character;
using System.Runtime.InteropServices;
using WebService;
using Garvelix.Services.Data.Animation;
using Garvelix.Services.Data.Asset;
using Garvelix.Services.Data.Prop;
using Garvelix.Services.Data.Preset;
using Garvelix.Services.Data.ContentPack;
using Garvelix.Services.Website;
using System.Windows.Forms;

namespace Garvelix.Services.Data
{
  /// <summary>
  /// Each instance owns its own service client, cookie container and caches, and the private
  /// constructor means Create is the only way to get one. The catalogue properties override base
  /// members. The online-data, pricing, login and licence methods are plain public methods that the
  /// class adds itself.
  /// </summary>
  public class WebserviceHandler : BaseDataService, IDataService, IWebsiteService
  {
      /// Free lights
      static List<Prop.Item> ms_LightItems  = new List<Prop.Item>
      {
        new Prop.Item()
        {
          // The six light entries use IDs 0 to 5 and set only Name, Icon and DefaultProfile, so
          // Location, SortOrder, LegalRotator and the other Prop.Item members keep their defaults.
          // Each DefaultProfile goes through FixNewLine once while the static list is built, so
          // the stored text already uses \r\n separators. LightItems returns this same list object
          // to every caller and every handler instance, so changing the list or its items changes
          // it for all of them.
          ID = 0,
          Name = "Light",
          Icon = "UIResources.Hud_lightTypes_omniLight",
          DefaultProfile = FixNewLine("642E8B40-9B5B-43bd-9C69-5BBD5BF0047A,Light:2\nItemID:0\nProperties+\n FC6BB5B6-28F1-4760-A452-41FE4E9B652C,Name+\n  Value:\n 90E032EF-3EE3-4a3d-96DE-D985FD3948A6,Brightness+\n  Value:0.4000\n CD20CA10-E71C-4a00-B3AA-0CECAD836314,Colour+\n  Value:255,255,255,0\n F9923512-3191-40fa-90A8-B330338E4BCD,Distance+\n  Value:853.3333\n 5249D34A-6F82-471b-A268-4E70B730F09B,Individual shadow+\n  Value:False\n 794B4AD6-3152-4101-944E-CB826C9A245A,Flickering+\n  Value:False\n 05786C25-B14D-4ff2-BCD6-5E47DEC25B2B,Flicker speed+\n  Value:1.0000\n A56B38C4-BF53-446b-8F83-5B1EE1D0BD8A,Error:")
        },
        new Prop.Item()
        {
          ID = 1,
          Name = "Spotlight",
          Icon = "UIResources.Hud_lightTypes_spotlight",
          DefaultProfile = FixNewLine("642E8B40-9B5B-43bd-9C69-5BBD5BF0047A,Light:2\nItemID:1\nProperties+\n FC6BB5B6-28F1-4760-A452-41FE4E9B652C,Name+\n  Value:\n 90E032EF-3EE3-4a3d-96DE-D985FD3948A6,Brightness+\n  Value:0.4000\n CD20CA10-E71C-4a00-B3AA-0CECAD836314,Colour+\n  Value:255,255,255,0\n F9923512-3191-40fa-90A8-B330338E4BCD,Distance+\n  Value:1706.6666\n 19A576C9-6F5B-4262-89A4-71E75E80699B,Cone Angle+\n  Value:15.0000\n 105DB515-2920-46cf-A74C-8185810D30C6,Softness+\n  Value:0.1333\n 3017C639-47DE-a453-9AA2-D4B977BC408B,Image+\n  PathName:GarvelixGeneral.EmptyTexture\n 1EBBA5E7-468C-2b9e-6D6F-399E406D52C6,Vertical scale+\n  Value:1.0000\n 260DC70E-4A90-12e0-5272-E7B84B524FC6,Horizontal scale+\n  Value:1.0000\n 5249D34A-6F82-471b-A268-4E70B730F09B,Individual shadow+\n  Value:False\n 794B4AD6-3152-4101-944E-CB826C9A245A,Flickering+\n  Value:False\n 05786C25-B14D-4ff2-BCD6-5E47DEC25B2B,Flicker speed+\n  Value:1.0000\n A56B38C4-BF53-446b-8F83-5B1EE1D0BD8A,Error:")
        },
        new Prop.Item()
        {
          ID = 2,
          Name = "Dark",
          Icon = "UIResources.Hud_lightTypes_omniDark",
          DefaultProfile = FixNewLine("642E8B40-9B5B-43bd-9C69-5BBD5BF0047A,Light:2\nItemID:2\nProperties+\n FC6BB5B6-28F1-4760-A452-41FE4E9B652C,Name+\n  Value:\n 90E032EF-3EE3-4a3d-96DE-D985FD3948A6,Brightness+\n  Value:0.4000\n CD20CA10-E71C-4a00-B3AA-0CECAD836314,Colour+\n  Value:255,255,255,0\n F9923512-3191-40fa-90A8-B330338E4BCD,Distance+\n  Value:853.3333\n 5249D34A-6F82-471b-A268-4E70B730F09B,Individual shadow+\n  Value:False\n 794B4AD6-3152-4101-944E-CB826C9A245A,Flickering+\n  Value:False\n 05786C25-B14D-4ff2-BCD6-5E47DEC25B2B,Flicker speed+\n  Value:1.0000\n A56B38C4-BF53-446b-8F83-5B1EE1D0BD8A,Error:")
        },
        new Prop.Item()
        {
          ID = 3,
          Name = "Spotdark",
          Icon = "UIResources.Hud_lightTypes_spotdark",
          DefaultProfile = FixNewLine("642E8B40-9B5B-43bd-9C69-5BBD5BF0047A,Light:2\nItemID:3\nProperties+\n FC6BB5B6-28F1-4760-A452-41FE4E9B652C,Name+\n  Value:\n 90E032EF-3EE3-4a3d-96DE-D985FD3948A6,Brightness+\n  Value:0.4000\n CD20CA10-E71C-4a00-B3AA-0CECAD836314,Colour+\n  Value:255,255,255,0\n F9923512-3191-40fa-90A8-B330338E4BCD,Distance+\n  Value:1706.6666\n 19A576C9-6F5B-4262-89A4-71E75E80699B,Cone Angle+\n  Value:15.0000\n 105DB515-2920-46cf-A74C-8185810D30C6,Softness+\n  Value:0.1333\n 3017C639-47DE-a453-9AA2-D4B977BC408B,Image+\n  PathName:GarvelixGeneral.EmptyTexture\n 1EBBA5E7-468C-2b9e-6D6F-399E406D52C6,Vertical scale+\n  Value:1.0000\n 260DC70E-4A90-12e0-5272-E7B84B524FC6,Horizontal scale+\n  Value:1.0000\n 5249D34A-6F82-471b-A268-4E70B730F09B,Individual shadow+\n  Value:False\n 794B4AD6-3152-4101-944E-CB826C9A245A,Flickering+\n  Value:False\n 05786C25-B14D-4ff2-BCD6-5E47DEC25B2B,Flicker speed+\n  Value:1.0000\n A56B38C4-BF53-446b-8F83-5B1EE1D0BD8A,Error:")
        },
        new Prop.Item()
        {
          ID = 4,
          Name = "Directional light",
          Icon = "UIResources.Hud_lightTypes_directionalLight",
          DefaultProfile = FixNewLine("642E8B40-9B5B-43bd-9C69-5BBD5BF0047A,Light:2\nItemID:4\nProperties+\n FC6BB5B6-28F1-4760-A452-41FE4E9B652C,Name+\n  Value:\n 90E032EF-3EE3-4a3d-96DE-D985FD3948A6,Brightness+\n  Value:0.4000\n CD20CA10-E71C-4a00-B3AA-0CECAD836314,Colour+\n  Value:255,255,255,0\n 5249D34A-6F82-471b-A268-4E70B730F09B,Individual shadow+\n  Value:False\n 794B4AD6-3152-4101-944E-CB826C9A245A,Flickering+\n  Value:False\n 05786C25-B14D-4ff2-BCD6-5E47DEC25B2B,Flicker speed+\n  Value:1.0000\n A56B38C4-BF53-446b-8F83-5B1EE1D0BD8A,Error:")
        },
        new Prop.Item()
        {
          ID = 5,
          Name = "Directional dark",
          Icon = "UIResources.Hud_lightTypes_directionalDark",
          DefaultProfile = FixNewLine("642E8B40-9B5B-43bd-9C69-5BBD5BF0047A,Light:2\nItemID:5\nProperties+\n FC6BB5B6-28F1-4760-A452-41FE4E9B652C,Name+\n  Value:\n 90E032EF-3EE3-4a3d-96DE-D985FD3948A6,Brightness+\n  Value:0.4000\n CD20CA10-E71C-4a00-B3AA-0CECAD836314,Colour+\n  Value:255,255,255,0\n 5249D34A-6F82-471b-A268-4E70B730F09B,Individual shadow+\n  Value:False\n 794B4AD6-3152-4101-944E-CB826C9A245A,Flickering+\n  Value:False\n 05786C25-B14D-4ff2-BCD6-5E47DEC25B2B,Flicker speed+\n  Value:1.0000\n A56B38C4-BF53-446b-8F83-5B1EE1D0BD8A,Error:")
        }
      };

      /// Free weather effects
      static int[] ms_BackdropItemIDs = new int[] { 228, 229, 230, 231, 239, 227 };
      /// <summary>
      /// Fixed list of 20 particle entries that EffectItems returns unchanged. Unlike the lights,
      /// each entry also sets Location and LegalRotator. Every ID is distinct, but two entries
      /// share the Name "Storm" and differ in LegalRotator, so code must tell entries apart by ID,
      /// not by name. As with ms_LightItems, each profile passes through FixNewLine once during
      /// static initialisation, and all instances share the list.
      /// </summary>
      static List<Prop.Item> ms_EffectItems = new List<Prop.Item>
      {
      new Prop.Item() {ID = 340, Name = "Dust storm", Location = "ob_weather.pa_weather_dustStorm", Icon = "ob_weather.icon_weather_dustStorm", DefaultProfile = FixNewLine("6C322155-7A3C-433f-A1BB-ED070FB338E0,Particle:2\nItemID:340\nProperties+\n FC6BB5B6-28F1-4760-A452-41FE4E9B652C,Name+\n  Value:\n EF3CF7A6-53B6-4c03-9E7B-7198E49B3D88,Intensity+\n  Value:1.0000\n 8D888742-439D-b3e0-58A2-10A716F307D5,Dust colour+\n  Value:87,55,32,255\n 5D6D4332-B01F-4375-BE64-153CE6A38471,Full rotation+\n  Value:False\n A56B38C4-BF53-446b-8F83-5B1EE1D0BD8A,Error:"), LegalRotator = 6},
      new Prop.Item() {ID = 341, Name = "Heat haze", Location = "ob_weather.pa_weather_heatHaze", Icon = "ob_weather.icon_weather_heatHaze", DefaultProfile = FixNewLine("6C322155-7A3C-433f-A1BB-ED070FB338E0,Particle:2\nItemID:341\nProperties+\n FC6BB5B6-28F1-4760-A452-41FE4E9B652C,Name+\n  Value:\n EF3CF7A6-53B6-4c03-9E7B-7198E49B3D88,Intensity+\n  Value:1.0000\n 5D6D4332-B01F-4375-BE64-153CE6A38471,Full rotation+\n  Value:False\n A56B38C4-BF53-446b-8F83-5B1EE1D0BD8A,Error:"), LegalRotator = 2},
      new Prop.Item() {ID = 342, Name = "Low fog", Location = "ob_weather.pa_weather_lowFog", Icon = "ob_weather.icon_weather_lowFog", DefaultProfile = FixNewLine("6C322155-7A3C-433f-A1BB-ED070FB338E0,Particle:2\nItemID:342\nProperties+\n FC6BB5B6-28F1-4760-A452-41FE4E9B652C,Name+\n  Value:\n EF3CF7A6-53B6-4c03-9E7B-7198E49B3D88,Intensity+\n  Value:1.0000\n 27A0E80A-47FA-aad0-0376-E483B4627080,Texture+\n  PathName:ob_weather.tex_weather_heatHaze_colour\n C3EEB9ED-4E63-2c98-F295-EEB6204373F1,Fog Colour+\n  Value:127,127,127,255\n 5D6D4332-B01F-4375-BE64-153CE6A38471,Full rotation+\n  Value:False\n A56B38C4-BF53-446b-8F83-5B1EE1D0BD8A,Error:"), LegalRotator = 2},
      new Prop.Item() {ID = 322, Name = "Rain", Location = "ob_weather.pa_weather_rain", Icon = "ob_weather.icon_weather_rain", DefaultProfile = FixNewLine("6C322155-7A3C-433f-A1BB-ED070FB338E0,Particle:2\nItemID:322\nProperties+\n FC6BB5B6-28F1-4760-A452-41FE4E9B652C,Name+\n  Value:\n EF3CF7A6-53B6-4c03-9E7B-7198E49B3D88,Intensity+\n  Value:1.0000\n 0AF3ADFB-446B-0ceb-A601-06A87B65736B,Rain texture+\n  PathName:ob_weather.tex_weather_rainDrop\n 1C2D9194-43D5-cfc7-C1C8-1AB7EFCDE13C,Rain colour+\n  Value:0,0,0,255\n BE9837FC-42AA-7b3d-D995-0EA7FCBBD16E,Texture+\n  PathName:ob_weather.tex_weather_rainDrop\n 5D6D4332-B01F-4375-BE64-153CE6A38471,Full rotation+\n  Value:False\n A56B38C4-BF53-446b-8F83-5B1EE1D0BD8A,Error:"), LegalRotator = 6},
      new Prop.Item() {ID = 343, Name = "Snow", Location = "ob_weather.pa_weather_snow", Icon = "ob_weather.icon_weather_snow", DefaultProfile = FixNewLine("6C322155-7A3C-433f-A1BB-ED070FB338E0,Particle:2\nItemID:343\nProperties+\n FC6BB5B6-28F1-4760-A452-41FE4E9B652C,Name+\n  Value:\n EF3CF7A6-53B6-4c03-9E7B-7198E49B3D88,Intensity+\n  Value:1.0000\n 311A5E37-4A34-ccf9-76F0-59B2A5C5BBA7,Snow colour+\n  Value:255,255,255,255\n E776306E-42B7-0d2f-EEDC-318E034C4D55,Texture+\n  PathName:ob_weather.tex_weather_snowBall\n 5D6D4332-B01F-4375-BE64-153CE6A38471,Full rotation+\n  Value:False\n A56B38C4-BF53-446b-8F83-5B1EE1D0BD8A,Error:"), LegalRotator = 6},
      new Prop.Item() {ID = 344, Name = "Storm", Location = "ob_weather.pa_weather_storm", Icon = "ob_weather.icon_weather_storm", DefaultProfile = FixNewLine("6C322155-7A3C-433f-A1BB-ED070FB338E0,Particle:2\nItemID:344\nProperties+\n FC6BB5B6-28F1-4760-A452-41FE4E9B652C,Name+\n  Value:\n EF3CF7A6-53B6-4c03-9E7B-7198E49B3D88,Intensity+\n  Value:1.0000\n 0AF3ADFB-446B-0ceb-A601-06A87B65736B,Rain texture+\n  PathName:ob_weather.tex_weather_rainDrop\n 1C2D9194-43D5-cfc7-C1C8-1AB7EFCDE13C,Rain colour+\n  Value:0,0,0,255\n BE9837FC-42AA-7b3d-D995-0EA7FCBBD16E,Texture+\n  PathName:ob_weather.tex_weather_rainDrop\n 5D6D4332-B01F-4375-BE64-153CE6A38471,Full rotation+\n  Value:False\n A56B38C4-BF53-446b-8F83-5B1EE1D0BD8A,Error:"), LegalRotator = 6},
      new Prop.Item() {ID = 468, Name = "Storm", Location = "ob_weather.pa_weather_storm", Icon = "ob_weather.icon_weather_storm", DefaultProfile = FixNewLine("6C322155-7A3C-433f-A1BB-ED070FB338E0,Particle:2\nItemID:344\nProperties+\n FC6BB5B6-28F1-4760-A452-41FE4E9B652C,Name+\n  Value:\n EF3CF7A6-53B6-4c03-9E7B-7198E49B3D88,Intensity+\n  Value:1.0000\n 0AF3ADFB-446B-0ceb-A601-06A87B65736B,Rain texture+\n  PathName:ob_weather.tex_weather_rainDrop\n 1C2D9194-43D5-cfc7-C1C8-1AB7EFCDE13C,Rain colour+\n  Value:0,0,0,255\n BE9837FC-42AA-7b3d-D995-0EA7FCBBD16E,Texture+\n  PathName:ob_weather.tex_weather_rainDrop\n 5D6D4332-B01F-4375-BE64-153CE6A38471,Full rotation+\n  Value:False\n A56B38C4-BF53-446b-8F83-5B1EE1D0BD8A,Error:"), LegalRotator = 2},
      new Prop.Item() {ID = 469, Name = "Fire", Location = "ob_weather.pa_weather_largeFire", Icon = "ob_weather.icon_weather_largeFire", DefaultProfile = FixNewLine("6C322155-7A3C-433f-A1BB-ED070FB338E0,Particle:2\nItemID:468\nProperties+\n FC6BB5B6-28F1-4760-A452-41FE4E9B652C,Name+\n  Value:\n EF3CF7A6-53B6-4c03-9E7B-7198E49B3D88,Intensity+\n  Value:1.0000\n 16DB2D47-434C-178f-B09B-E0B02A45B1D1,Texture+\n  PathName:ob_weather.tex_weather_heatHaze_colour\n 2D088116-4BF0-b35d-F200-1EBB1BE2D0C8,Colour+\n  Value:255,255,255,255\n 385CA6B2-44BA-357d-38EA-039A6895B2BB,Texture+\n  PathName:ob_weather.tex_weather_heatHaze_colour\n 4028C07F-48EA-b879-2783-FF9D15CEB93F,Colour+\n  Value:255,255,255,255\n 5D6D4332-B01F-4375-BE64-153CE6A38471,Full rotation+\n  Value:False\n A56B38C4-BF53-446b-8F83-5B1EE1D0BD8A,Error:"), LegalRotator = 2},
      new Prop.Item() {ID = 470, Name = "Flies", Location = "ob_weather.pa_weather_flies", Icon = "ob_weather.icon_weather_flies", DefaultProfile = FixNewLine("6C322155-7A3C-433f-A1BB-ED070FB338E0,Particle:2\nItemID:470\nProperties+\n FC6BB5B6-28F1-4760-A452-41FE4E9B652C,Name+\n  Value:\n EF3CF7A6-53B6-4c03-9E7B-7198E49B3D88,Intensity+\n  Value:1.0000\n 88A1A722-450A-be7f-B1A0-6599C4CAF16F,Texture+\n  PathName:ob_weather.tex_weather_fly\n 5D6D4332-B01F-4375-BE64-153CE6A38471,Full rotation+\n  Value:False\n A56B38C4-BF53-446b-8F83-5B1EE1D0BD8A,Error:"), LegalRotator = 6},
      new Prop.Item() {ID = 471, Name = "Smoke", Location = "ob_weather.pa_weather_smoke", Icon = "ob_weather.icon_weather_smoke", DefaultProfile = FixNewLine("6C322155-7A3C-433f-A1BB-ED070FB338E0,Particle:2\nItemID:471\nProperties+\n FC6BB5B6-28F1-4760-A452-41FE4E9B652C,Name+\n  Value:\n EF3CF7A6-53B6-4c03-9E7B-7198E49B3D88,Intensity+\n  Value:1.0000\n AE0F8651-426F-8d55-375C-61AFC7E43D6E,Colour+\n  Value:255,255,255,255\n 1F1780CF-4DE8-e43e-29D6-48AC7FB79228,Texture+\n  PathName:ob_weather.tex_weather_heatHaze_colour\n 5D6D4332-B01F-4375-BE64-153CE6A38471,Full rotation+\n  Value:False\n A56B38C4-BF53-446b-8F83-5B1EE1D0BD8A,Error:"), LegalRotator = 6},
      new Prop.Item() {ID = 472, Name = "Sparks", Location = "ob_weather.pa_weather_sparks", Icon = "ob_weather.icon_weather_sparks", DefaultProfile = FixNewLine("6C322155-7A3C-433f-A1BB-ED070FB338E0,Particle:2\nItemID:472\nProperties+\n FC6BB5B6-28F1-4760-A452-41FE4E9B652C,Name+\n  Value:\n EF3CF7A6-53B6-4c03-9E7B-7198E49B3D88,Intensity+\n  Value:1.0000\n A846543D-46D0-d312-94CB-B8B53995E4DC,Texture+\n  PathName:ob_weather.tex_weather_orb\n 3700B2E4-433B-8ad3-6152-2BB31A0E1863,Colour+\n  Value:255,255,255,255\n FB14C808-44D4-4d4b-B3AC-C9A581FAA5B7,Texture+\n  PathName:ob_weather.tex_weather_orb\n E26C24A7-4094-e5ae-C97A-1C81B43F1F4C,Colour+\n  Value:255,255,255,255\n D0F0AA25-46FC-9467-1A36-5D9856AD2C9D,Texture+\n  PathName:ob_weather.tex_weather_orb\n C98B7D95-40C2-2ef6-602D-FEBEB273C619,Colour+\n  Value:255,255,255,255\n BC438698-4015-f401-6BD4-0ABD9BD9693D,Texture+\n  PathName:ob_weather.tex_weather_orb\n 95CDBF6E-4657-6035-0229-4286B2E06B4C,Colour+\n  Value:255,255,255,255\n 5D6D4332-B01F-4375-BE64-153CE6A38471,Full rotation+\n  Value:False\n A56B38C4-BF53-446b-8F83-5B1EE1D0BD8A,Error:"), LegalRotator = 6},
      new Prop.Item() {ID = 473, Name = "Steam leak", Location = "ob_weather.pa_weather_steamLeak", Icon = "ob_weather.icon_weather_steamLeak", DefaultProfile = FixNewLine("6C322155-7A3C-433f-A1BB-ED070FB338E0,Particle:2\nItemID:473\nProperties+\n FC6BB5B6-28F1-4760-A452-41FE4E9B652C,Name+\n  Value:\n EF3CF7A6-53B6-4c03-9E7B-7198E49B3D88,Intensity+\n  Value:1.0000\n AE0F8651-426F-8d55-375C-61AFC7E43D6E,Colour+\n  Value:255,255,255,255\n E844EDEC-44BE-7a44-322C-F98697910E36,Texture+\n  PathName:ob_weather.tex_weather_heatHaze_colour\n 5D6D4332-B01F-4375-BE64-153CE6A38471,Full rotation+\n  Value:False\n A56B38C4-BF53-446b-8F83-5B1EE1D0BD8A,Error:"), LegalRotator = 6},
      new Prop.Item() {ID = 474, Name = "Bubbles", Location = "ob_weather.pa_weather_bubbles", Icon = "ob_weather.icon_weather_bubbles", DefaultProfile = FixNewLine("6C322155-7A3C-433f-A1BB-ED070FB338E0,Particle:2\nItemID:474\nProperties+\n FC6BB5B6-28F1-4760-A452-41FE4E9B652C,Name+\n  Value:\n EF3CF7A6-53B6-4c03-9E7B-7198E49B3D88,Intensity+\n  Value:1.0000\n 5D6D4332-B01F-4375-BE64-153CE6A38471,Full rotation+\n  Value:False\n A56B38C4-BF53-446b-8F83-5B1EE1D0BD8A,Error:"), LegalRotator = 6},
      new Prop.Item() {ID = 475, Name = "Dry ice", Location = "ob_weather.pa_weather_dryice", Icon = "ob_weather.icon_weather_dryice", DefaultProfile = FixNewLine("6C322155-7A3C-433f-A1BB-ED070FB338E0,Particle:2\nItemID:475\nProperties+\n FC6BB5B6-28F1-4760-A452-41FE4E9B652C,Name+\n  Value:\n EF3CF7A6-53B6-4c03-9E7B-7198E49B3D88,Intensity+\n  Value:1.0000\n AE0F8651-426F-8d55-375C-61AFC7E43D6E,Colour+\n  Value:255,255,255,255\n 095E6EC5-4FB6-dd84-11C9-A0A178F5536D,Texture+\n  PathName:ob_weather.tex_weather_heatHaze_colour\n 5D6D4332-B01F-4375-BE64-153CE6A38471,Full rotation+\n  Value:False\n A56B38C4-BF53-446b-8F83-5B1EE1D0BD8A,Error:"), LegalRotator = 6},
      new Prop.Item() {ID = 476, Name = "Laser", Location = "ob_weather.pa_weather_laser", Icon = "ob_weather.icon_weather_laser", DefaultProfile = FixNewLine("6C322155-7A3C-433f-A1BB-ED070FB338E0,Particle:2\nItemID:476\nProperties+\n FC6BB5B6-28F1-4760-A452-41FE4E9B652C,Name+\n  Value:\n 5D6D4332-B01F-4375-BE64-153CE6A38471,Full rotation+\n  Value:False\n A56B38C4-BF53-446b-8F83-5B1EE1D0BD8A,Error:"), LegalRotator = 6},
      new Prop.Item() {ID = 477, Name = "Musical notes", Location = "ob_weather.pa_weather_musicalnotes", Icon = "ob_weather.icon_weather_musicalnotes", DefaultProfile = FixNewLine("6C322155-7A3C-433f-A1BB-ED070FB338E0,Particle:2\nItemID:477\nProperties+\n FC6BB5B6-28F1-4760-A452-41FE4E9B652C,Name+\n  Value:\n EF3CF7A6-53B6-4c03-9E7B-7198E49B3D88,Intensity+\n  Value:0.9000\n 07A3955D-480A-66dd-5B5A-B8BE96D0FA53,Texture+\n  PathName:ob_weather.tex_weather_note1\n 86F60EC1-4749-761d-E297-48BBE348C533,Texture+\n  PathName:ob_weather.tex_weather_note2\n 1DD923EB-4D3A-886f-343C-FAB619DE823E,Texture+\n  PathName:ob_weather.tex_weather_note3\n 5D6D4332-B01F-4375-BE64-153CE6A38471,Full rotation+\n  Value:False\n A56B38C4-BF53-446b-8F83-5B1EE1D0BD8A,Error:"), LegalRotator = 6},
      new Prop.Item() {ID = 478, Name = "Roman candle", Location = "ob_weather.pa_weather_romancandle", Icon = "ob_weather.icon_weather_romancandle", DefaultProfile = FixNewLine("6C322155-7A3C-433f-A1BB-ED070FB338E0,Particle:2\nItemID:478\nProperties+\n FC6BB5B6-28F1-4760-A452-41FE4E9B652C,Name+\n  Value:\n EF3CF7A6-53B6-4c03-9E7B-7198E49B3D88,Intensity+\n  Value:1.0000\n 59255E36-4766-02b7-0B6D-F88B4EC7AA3E,Texture+\n  PathName:ob_weather.tex_weather_orb\n 5659036B-472F-02fe-B87C-8C86A55E9D0B,Colour+\n  Value:255,117,57,255\n B39BA36E-42EC-94f4-C168-A0AB036CB4EE,Texture+\n  PathName:ob_weather.tex_weather_orb\n 65F3EA4A-4792-535c-5EBA-49882DFE7BC4,Colour+\n  Value:24,79,255,255\n 4F35D3B9-4B19-2741-D690-8D91DA721511,Texture+\n  PathName:ob_weather.tex_weather_orb\n 7BC702CC-4EA9-188d-8CAB-AAA222B25396,Colour+\n  Value:0,255,2,255\n 5D6D4332-B01F-4375-BE64-153CE6A38471,Full rotation+\n  Value:False\n A56B38C4-BF53-446b-8F83-5B1EE1D0BD8A,Error:"), LegalRotator = 6},
      new Prop.Item() {ID = 479, Name = "Pyrotechnics", Location = "ob_weather.pa_weather_pyrotechnics", Icon = "ob_weather.icon_weather_pyrotechnics", DefaultProfile = FixNewLine("6C322155-7A3C-433f-A1BB-ED070FB338E0,Particle:2\nItemID:479\nProperties+\n FC6BB5B6-28F1-4760-A452-41FE4E9B652C,Name+\n  Value:\n EF3CF7A6-53B6-4c03-9E7B-7198E49B3D88,Intensity+\n  Value:1.0000\n 8E25FB17-4235-42c3-1096-36A5F1AF4ACF,Texture+\n  PathName:ob_weather.tex_weather_orb\n 15AA1A69-4E30-7f65-3293-3096F7551593,Colour+\n  Value:255,255,255,255\n 9586D896-4D5E-2d09-CBA8-ECA5C917A334,Texture+\n  PathName:ob_weather.tex_weather_orb\n EF6E8C72-4B31-c24b-F0C0-3981B57EE4AD,Colour+\n  Value:255,255,255,255\n 5D6D4332-B01F-4375-BE64-153CE6A38471,Full rotation+\n  Value:False\n A56B38C4-BF53-446b-8F83-5B1EE1D0BD8A,Error:"), LegalRotator = 6},
      new Prop.Item() {ID = 10000, Name = "Shaun smoke", Location="ob_shaunEffects.pa_shaunEffects_smoke", Icon="ob_shaunEffects.icon_shaunEffects_smoke",
        DefaultProfile = FixNewLine("6C322155-7A3C-433f-A1BB-ED070FB338E0,Particle:2\nItemID:471\nProperties+\n FC6BB5B6-28F1-4760-A452-41FE4E9B652C,Name+\n  Value:\n EF3CF7A6-53B6-4c03-9E7B-7198E49B3D88,Intensity+\n  Value:1.0000\n AE0F8651-426F-8d55-375C-61AFC7E43D6E,Colour+\n  Value:255,255,255,255\n 1F1780CF-4DE8-e43e-29D6-48AC7FB79228,Texture+\n  PathName:ob_weather.tex_weather_heatHaze_colour\n 5D6D4332-B01F-4375-BE64-153CE6A38471,Full rotation+\n  Value:False\n A56B38C4-BF53-446b-8F83-5B1EE1D0BD8A,Error:"),
        LegalRotator = 6},
      new Prop.Item() {ID = 10001, Name = "Shaun sparks", Location="ob_shaunEffects.pa_shaunEffects_sparks", Icon="ob_shaunEffects.icon_shaunEffects_sparks",
        DefaultProfile = FixNewLine("6C322155-7A3C-433f-A1BB-ED070FB338E0,Particle:2\nItemID:472\nProperties+\n FC6BB5B6-28F1-4760-A452-41FE4E9B652C,Name+\n  Value:\n EF3CF7A6-53B6-4c03-9E7B-7198E49B3D88,Intensity+\n  Value:1.0000\n A846543D-46D0-d312-94CB-B8B53995E4DC,Texture+\n  PathName:ob_weather.tex_weather_orb\n 3700B2E4-433B-8ad3-6152-2BB31A0E1863,Colour+\n  Value:255,255,255,255\n FB14C808-44D4-4d4b-B3AC-C9A581FAA5B7,Texture+\n  PathName:ob_weather.tex_weather_orb\n E26C24A7-4094-e5ae-C97A-1C81B43F1F4C,Colour+\n  Value:255,255,255,255\n D0F0AA25-46FC-9467-1A36-5D9856AD2C9D,Texture+\n  PathName:ob_weather.tex_weather_orb\n C98B7D95-40C2-2ef6-602D-FEBEB273C619,Colour+\n  Value:255,255,255,255\n BC438698-4015-f401-6BD4-0ABD9BD9693D,Texture+\n  PathName:ob_weather.tex_weather_orb\n 95CDBF6E-4657-6035-0229-4286B2E06B4C,Colour+\n  Value:255,255,255,255\n 5D6D4332-B01F-4375-BE64-153CE6A38471,Full rotation+\n  Value:False\n A56B38C4-BF53-446b-8F83-5B1EE1D0BD8A,Error:"),
        LegalRotator = 6}
      };
      /// <summary>
      /// Minimum price that GetRenderCost applies to any positive computed cost, in the same units
      /// as the selected per-minute rate. For example, a 20-second render at 2.0 per minute works
      /// out to about 0.667 and is raised to 1.
      /// </summary>
      float MinimumCost = 1;

      #region Constructor

      /// <summary>
      /// Starts true so the first Check call contacts the service. A failure in ValidateVersion,
      /// Login, Logout or any Check method sets it false, and from then on the Check methods skip
      /// the service. Only an answered Login or Logout call sets it true again.
      /// </summary>
      bool m_IsWebServiceAvailable = true;
      /// <summary>
      /// The earliest moment at which CanRetry reports true. It starts at construction time, so
      /// CanRetry returns true at once until SetRetryTime moves it forward.
      /// </summary>
      DateTime m_RetryTime = DateTime.Now;
      /// <summary>
      /// Delay in minutes used by the next SetRetryTime call. It doubles after each use and is
      /// capped at 15, so successive failures wait 1, 2, 4, 8, 15, 15 minutes. It only grows up to
      /// that cap.
      /// </summary>
      int m_RetryMinutes = 1;


      /// <summary>
      /// Creates the web service client and gives it a cookie container.
      /// </summary>
      private WebserviceHandler()
      {
        // Exceptions here are only logged. If ApplicationService cannot be created, m_Service
        // stays null and IsActive is false. Later service calls then raise NullReferenceException
        // inside their own try blocks, which log it and return their usual failure values.
        try
        {
          // The container is created before the client so it can be attached as soon as the client
          // exists. Keeping it in m_Cookies ties its lifetime to this handler.
          m_Cookies = new CookieContainer();
          m_Service = new ApplicationService();
          // All later calls go through this one client, so any cookies it keeps in this container
          // are shared by every method of the handler.
          m_Service.CookieContainer = m_Cookies;
        }
        catch (Exception ex)
        {
          // appLog is a static native call, so it works here even when the instance fields failed
          // to initialise.
          WebserviceHandler.appLog(ex.ToString());
        }
      }
      #endregion
      #region File methods

      /// <summary>
      /// Creates a new webservice handler.
      /// </summary>
      /// <returns></returns>
      public static WebserviceHandler Create()
      {
        // Each call builds a separate handler with its own client, cookie container and caches.
        // Only the static light, backdrop-ID and effect tables are shared between handlers.
        return new WebserviceHandler();
      }

      #endregion
      #region Data

      /// <summary>
      /// Nothing is released or saved on exit. The client and the cached lists are simply dropped
      /// along with the handler.
      /// </summary>
      public override void OnExit()
      {
      }

      #region Content Pack

      /// <summary>
      /// Retrieve the Content Pack data from the Webservice
      /// </summary>
      public void RetrieveContentPackData()
      {
        // CheckContentPacks calls the service only while m_ContentPacks is null and the service is
        // marked available. Once the array is filled, this method rebuilds from that same array
        // without calling again.
        CheckContentPacks();

        // When the fetch failed or was skipped, AllContentPacks is left as it was rather than
        // cleared, so any earlier entries remain.
        if (m_ContentPacks != null)
        {
          // Clearing first means a repeated call replaces the entries instead of adding duplicate
          // Pack objects for the same packages.
          AllContentPacks.Clear();
          foreach (ApplicationContentPack pack in m_ContentPacks)
          {
            // Fields are copied one to one. MD5 takes the service's MD5Key string and
            // RequiredAppVersion takes RequiredVersion, both unchecked here.
            ContentPack.Pack contentPack = new ContentPack.Pack()
            {
              ID = pack.PackageID,
              Name = pack.Name,
              MD5 = pack.MD5Key,
              ThumbnailUrl = pack.IconLocation,
              DownloadUrl = pack.PackageFile,
              IsVisible = pack.IsVisible,
              RequiredAppVersion = pack.RequiredVersion
            };
            AllContentPacks.Add(contentPack);
          }
        }
      }

      /// <summary>
      /// The content pack data.
      /// </summary>
      public override ContentPack.Data ContentPackData
      {
        get 
        {
          // m_AllContent is assigned before the retrieval runs, so a failed fetch still leaves
          // this property returning that new Data object, and later reads do not retry. Calling
          // RetrieveContentPackData again does retry, but only once the service is marked
          // available again.
          if (m_AllContent == null)
          {
            m_AllContent = new ContentPack.Data();
            RetrieveContentPackData();
          }
          return m_AllContent;
        }
      }

      /// <summary>
      /// All installed content packs. Not used in WebserviceHandler.
      /// </summary>
      public override List<ContentPack.Pack> InstalledContentPacks
      {
        // Returns null rather than an empty list, so callers must check for null before iterating.
        get { return null; }
      }

      /// <summary>
      /// Is a content pack currently being installed? Not used in WebserviceHandler.
      /// </summary>
      /// <param name="packID"></param>
      /// <returns></returns>
      public override bool IsContentPackInstalling(int packID)
      {
        return false;
      }

      /// <summary>
      /// Is a content pack to be uninstalled? Not used in WebserviceHandler.
      /// </summary>
      /// <param name="packID"></param>
      /// <returns></returns>
      public override bool IsContentPackToBeUninstalled(int packID)
      {
        return false;
      }

      /// <summary>
      /// Start a content pack download. Not used in WebserviceHandler.
      /// </summary>
      /// <param name="packID"></param>
      /// <returns></returns>
      public override bool StartContentPackDownload(int packID)
      {
        return false;
      }

      /// <summary>
      /// Get a download percentage. Not used in WebserviceHandler.
      /// </summary>
      /// <param name="packID"></param>
      /// <returns></returns>
      public override int GetContentPackDownloadPercentage(int packID)
      {
        return 0;
      }

      /// <summary>
      /// Is a content pack download complete? Not used in WebserviceHandler.
      /// </summary>
      /// <param name="packID"></param>
      /// <returns></returns>
      public override bool IsContentPackDownloadComplete(int packID)
      {
        return false;
      }

      /// <summary>
      /// Is there an error with the content pack download? Not used in WebserviceHandler.
      /// </summary>
      /// <param name="packID"></param>
      /// <returns></returns>
      public override bool IsContentPackDownloadError(int packID)
      {
        return false;
      }

      /// <summary>
      /// Cancel a content pack download. Not used in WebserviceHandler.
      /// </summary>
      /// <param name="packID"></param>
      public override void CancelContentPackDownload(int packID)
      {
      }

      /// <summary>
      /// End a content pack download. Not used in WebserviceHandler.
      /// </summary>
      /// <param name="packID"></param>
      public override void EndContentPackDownload(int packID)
      {
      }

      /// <summary>
      /// Install a content pack. Not used in WebserviceHandler.
      /// </summary>
      /// <param name="packID"></param>
      /// <returns></returns>
      public override bool InstallContentPack(int packID)
      {
        return false;
      }
      
      /// <summary>
      /// Uninstall a content pack. Not used in WebserviceHandler.
      /// </summary>
      /// <param name="packID"></param>
      public override void UninstallContentPack(int packID)
      {
      }

      /// <summary>
      /// Cancel a content pack uninstall. Not used in WebserviceHandler.
      /// </summary>
      /// <param name="packID"></param>
      public override void CancelContentPackUninstallation(int packID)
      {
      }

      #endregion

      /// <summary>
      /// Retrieve the Character Styles. Not used in WebserviceHandler.
      /// </summary>
      public void RetrieveCharacterData()
      {
      }

      #region Character Styles

      /// <summary>
      /// Character Styles
      /// </summary>
      public override List<Character.Style> CharacterStyles 
      {
        get 
        {
          // Built once. While m_CharacterStyles is null, each read tries to build it; once it is
          // set, every later read returns the same list, so later changes to m_CharacterSystemData
          // do not show up.
          if (m_CharacterStyles == null)
          {
            if (m_CharacterSystemData== null)
            {
              // Reached only when no character data is cached yet. The result is tested again
              // below because this call may leave the field null.
              RetrieveCharacterData();
            }

            // If the data is still null, no list is created, null is returned, and the next read
            // repeats the whole attempt.
            if (m_CharacterSystemData != null)
            {
              m_CharacterStyles = new List<Character.Style>();
              foreach (ApplicationCharacterStyle style in m_CharacterSystemData.CharacterStyles)
              {
                // IsVisible comes from the service's integer field, and any nonzero value means
                // visible. The four morpheme network IDs are gathered, in order 1 to 4, into one
                // nested _MorphemeNetworkIDs object.
                Character.Style charStyle = new Character.Style()
                {
                  AnimSet = style.AnimSet,
                  AnimTreeTemplate = style.AnimTreeTemplate,
                  BasePackageLocation = style.BasePackageLocation,
                  BasePackageName = style.BasePackageName,
                  BaseSkeletalMesh = style.BaseSkeletalMesh,
                  ID = style.CharacterID,
                  Name = style.CharacterStyleName,
                  Icon = style.IconLocation,
                  MorphemeNetwork = new Character.Style._MorphemeNetworkIDs()
                  {
                    ID1 = style.MorphemeNetworkID1,
                    ID2 = style.MorphemeNetworkID2,
                    ID3 = style.MorphemeNetworkID3,
                    ID4 = style.MorphemeNetworkID4,
                  },
                  MorphSet = style.MorphSet,
                  AnimationSkeletonID = style.AnimationSkeletonID,
                  ReactAnimationCategory = style.ReactAnimationCategory,
                  IsVisible = style.IsVisible != 0
                };
                m_CharacterStyles.Add(charStyle);
              }
            }
          }
          return m_CharacterStyles; 
        }
      }

      #endregion

      #region Character Default Profiles

      public override List<DefaultProfile> CharacterDefaultProfiles
      {
        get 
        {
          // Same build-once pattern as CharacterStyles, reading the CharacterProfiles array of the
          // shared character data object.
          if (m_CharacterDefaultProfiles == null)
          {
            if (m_CharacterSystemData == null)
            {
              RetrieveCharacterData();
            }

            if (m_CharacterSystemData != null)
            {
              m_CharacterDefaultProfiles = new List<DefaultProfile>();
              foreach (ApplicationCharacterProfile profile in m_CharacterSystemData.CharacterProfiles)
              {
                // The profile text goes through FixNewLine, so \n separators from the service
                // become \r\n, matching the static light and effect profiles.
                Character.DefaultProfile charProfile = new Character.DefaultProfile()
                {
                  StyleID = profile.CharacterStyleID,
                  ID = profile.ID,
                  Name = profile.Name,
                  Profile = FixNewLine(profile.Profile),
                  IsVisible = profile.IsVisible != 0
                };
                m_CharacterDefaultProfiles.Add(charProfile);
              }
            }
          }
          return m_CharacterDefaultProfiles; 
        }
      }

      #endregion

      #region Character Animation Buttons

      public override List<AnimationButton> CharacterAnimationButtons
      {
        get 
        {
          // Same build-once pattern over the AnimationButtons array. AnimationDetails is stored as
          // Animation without conversion.
          if (m_CharacterAnimationButtons == null)
          {
            if (m_CharacterSystemData == null)
            {
              RetrieveCharacterData();
            }

            if (m_CharacterSystemData != null)
            {
              m_CharacterAnimationButtons = new List<AnimationButton>();
              foreach (ApplicationAnimationButtons button in m_CharacterSystemData.AnimationButtons)
              {
                Character.AnimationButton anim = new Character.AnimationButton()
                {
                  Animation = button.AnimationDetails,
                  SkeletonID = button.SkeletonID,
                  ID = button.ID 
                };
                m_CharacterAnimationButtons.Add(anim);
              }
            }
          }
          return m_CharacterAnimationButtons;
        }
      }

      #endregion

      #region Character Item Categories

      public override List<ItemCategory> CharacterItemCategories
      {
        get 
        {
            // Same build-once pattern over CharacterCategories. The source's CharacterID becomes
            // StyleID, the same source field that CharacterStyles stores as a style's ID.
            // ParentCategoryID, SortOrder and RandomisationChance are kept exactly as sent.
            if (m_CharacterItemCategories == null)
            {
              if (m_CharacterSystemData == null)
              {
                RetrieveCharacterData();
              }

              if (m_CharacterSystemData != null)
              {
                m_CharacterItemCategories = new List<ItemCategory>();
                foreach (ApplicationCharacterCategory category in m_CharacterSystemData.CharacterCategories)
                {
                  // Visibility arrives as an integer and becomes true for any nonzero value.
                  Character.ItemCategory charCategory = new Character.ItemCategory()
                  {
                    ID = category.CategoryID,
                    StyleID = category.CharacterID,
                    MorphemeAnimationID = category.MorphemeAnimationID,
                    Name = category.Name,
                    Type = category.Type,
                    SortOrder = category.SortOrder,
                    IsVisible = category.IsVisible != 0,
                    ParentCategoryID = category.ParentCategoryID,
                    RandomisationChance = category.RandomisationChance
                  };
                  m_CharacterItemCategories.Add(charCategory);
                }
              }
            }
            return m_CharacterItemCategories;
        }
      }

      #endregion

      #region Character Items

      public override List<Character.Item> CharacterItems
      {
        get 
        {
            // Same build-once pattern over the CI array of ANCI records. Each source field is
            // assigned to the Character.Item property beside it, and IsVisible is true when V is
            // nonzero.
            if (m_CharacterItems == null)
            {
              if (m_CharacterSystemData == null)
              {
                RetrieveCharacterData();
              }

              if (m_CharacterSystemData != null)
              {
                m_CharacterItems = new List<Character.Item>();
                foreach (ANCI item in m_CharacterSystemData.CI)
                {
                  Character.Item charItem = new Character.Item()
                  {
                    StyleID = item.CHI,
                    CategoryID = item.CTI,
                    ID = item.IID,
                    MeshID = item.MID,
                    ObjectType = item.T,
                    SocketName = item.SN,
                    SortOrder = item.SO,
                    IsVisible = item.V != 0
                  };
                  m_CharacterItems.Add(charItem);
                }
              }
            }
            return m_CharacterItems;
        }
      }

      #endregion

      #region Character Item Profiles

      public override List<ItemProfile> CharacterItemProfiles
      {
        get 
        {
            // Same build-once pattern over the CP array. The profile text from P passes through
            // FixNewLine before it is stored as Profile.
            if (m_CharacterItemProfiles == null)
            {
              if (m_CharacterSystemData == null)
              {
                RetrieveCharacterData();
              }

              if (m_CharacterSystemData != null)
              {
                m_CharacterItemProfiles = new List<ItemProfile>();
                foreach (ANCP profile in m_CharacterSystemData.CP)
                {
                  Character.ItemProfile charProfile = new Character.ItemProfile()
                  {
                    ItemID = profile.IID,
                    Name = profile.N,
                    Profile = FixNewLine(profile.P)
                  };
                  m_CharacterItemProfiles.Add(charProfile);
                }
              }
            }
            return m_CharacterItemProfiles;
        }
      }

      #endregion

      #region Character Item Meshes

      public override List<ItemMesh> CharacterItemMeshes
      {
        get 
        {
            // Same build-once pattern over the CM array. Each of the six min and max location,
            // rotation and scale values is rebuilt component by component into a new Vector.
            if (m_CharacterItemMeshes == null)
            {
              if (m_CharacterSystemData == null)
              {
                RetrieveCharacterData();
              }

              if (m_CharacterSystemData != null)
              {
                m_CharacterItemMeshes = new List<ItemMesh>();
                foreach (ANCM mesh in m_CharacterSystemData.CM)
                {
                  Character.ItemMesh charMesh = new Character.ItemMesh()
                  {
                    ID = mesh.MID,
                    Icon = mesh.IL,
                    Location = mesh.L,
                    MinLocation = new Vector(mesh.MnL.X,mesh.MnL.Y,mesh.MnL.Z),
                    MaxLocation = new Vector(mesh.MxL.X, mesh.MxL.Y, mesh.MxL.Z),
                    MinRotation = new Vector(mesh.MnR.X, mesh.MnR.Y, mesh.MnR.Z),
                    MaxRotation = new Vector(mesh.MxR.X, mesh.MxR.Y, mesh.MxR.Z),
                    MinScale = new Vector(mesh.MnS.X, mesh.MnS.Y, mesh.MnS.Z),
                    MaxScale = new Vector(mesh.MxS.X, mesh.MxS.Y, mesh.MxS.Z)
                  };
                  m_CharacterItemMeshes.Add(charMesh);
                }
              }
            }
            return m_CharacterItemMeshes; 
        }
      }

      #endregion

      #region Character Item Groups

      public override List<ItemGroup> CharacterItemGroups
      {
        get 
        {
          // Same build-once pattern over the CG array. ID becomes ItemID, GID becomes GroupID and
          // T becomes Type.
          if (m_CharacterItemGroups == null)
            {
              if (m_CharacterSystemData == null)
              {
                RetrieveCharacterData();
              }

              if (m_CharacterSystemData != null)
              {
                m_CharacterItemGroups = new List<ItemGroup>();
                foreach (ANCG group in m_CharacterSystemData.CG)
                {
                  Character.ItemGroup charGroup = new Character.ItemGroup()
                  {
                    ItemID = group.ID,
                    GroupID = group.GID,
                    Type = group.T

                  };
                  m_CharacterItemGroups.Add(charGroup);
                }
              }
            }
            return m_CharacterItemGroups;
        }
      }

      #endregion

      /// <summary>
      /// Retrieve the Application data. Not used in WebserviceHandler.
      /// </summary>
      public void RetrieveApplicationData()
      {
      }

      /// <summary>
      /// Retrieve the Animation data. Not used in WebserviceHandler.
      /// </summary>
      public void RetrieveAnimationData()
      {
      }

      #region Prop Categories

      public override List<Prop.Category> PropCategories
      {
        get 
        {  
            // Same build-once pattern, but the source is m_ApplicationData, filled through
            // RetrieveApplicationData. Every prop, texture, sound and preset list reads that one
            // object, so while it is null each of them returns null and retries on its next read.
            if (m_PropCategories == null)
            {
              if (m_ApplicationData == null)
              {
                RetrieveApplicationData();
              }

              if (m_ApplicationData != null)
              {
                m_PropCategories = new List<Prop.Category>();
                foreach (ApplicationPropCategory prop in m_ApplicationData.PropCategories)
                {
                  Prop.Category propCat = new Prop.Category()
                  {
                    ID = prop.CategoryID,
                    Name = prop.Name,
                    ParentCategoryID = prop.ParentCategoryID,
                    IsVisible = prop.IsVisible != 0
                  };
                  m_PropCategories.Add(propCat);
                }
              }
            }
            return m_PropCategories;
        }
      }

      #endregion

      #region Prop Items

      public override List<Prop.Item> PropItems
      {
        get 
        {
          // Same build-once pattern. The boolean source fields are copied directly, unlike the
          // integer visibility flags elsewhere, and the default profile goes through FixNewLine.
          // BackdropItems reads entries from this list by index.
          if (m_PropItems == null)
          {
            if (m_ApplicationData == null)
            {
              RetrieveApplicationData();
            }

            if (m_ApplicationData != null)
            {
              m_PropItems = new List<Prop.Item>();
              foreach (ApplicationPropItem item in m_ApplicationData.PropItems)
              {
                Prop.Item propItem = new Prop.Item()
                {
                  CanBeStoodOn = item.bCanBeStoodOn,
                  FloatsInAir = item.bFloatsInAir,
                  Icon = item.IconLocation,
                  IsVisible = item.bIsVisible,
                  ID = item.ItemID,
                  Location = item.ItemLocation,
                  Name = item.Name,
                  SortOrder = item.SortOrder,
                  LegalRotator = item.LegalRotator,
                  DefaultProfile = FixNewLine(item.DefaultProfile)
                };
                m_PropItems.Add(propItem);
              }
            }
          }
          return m_PropItems;
        }
      }

      #endregion

      #region Prop Category Item Links

      public override List<Prop.CategoryItemLink> PropCategoryItemLinks
      {
        get 
        {
            // Same build-once pattern. Each link pairs a category ID with a prop ID, and the
            // service's PropID becomes ItemID.
            if (m_PropCategoryItemLinks == null)
            {
              if (m_ApplicationData == null)
              {
                RetrieveApplicationData();
              }

              if (m_ApplicationData != null)
              {
                m_PropCategoryItemLinks = new List<Prop.CategoryItemLink>();
                foreach (ApplicationPropCategoryLink item in m_ApplicationData.PropCategoryItemLinks)
                {
                  Prop.CategoryItemLink itemLink = new Prop.CategoryItemLink()
                  {
                    CategoryID = item.CategoryID,
                    ItemID = item.PropID
                  };
                  m_PropCategoryItemLinks.Add(itemLink);
                }
              }
            }
            return m_PropCategoryItemLinks;
        }
      }

      #endregion

      #region Backdrop Items

      public override List<Prop.Item> BackdropItems
      {
        get 
        {
          // Built once from ms_BackdropItemIDs, in that array's order, and holds the same
          // Prop.Item objects as PropItems rather than copies. The list is stored even if it ends
          // up empty, and later reads then return that empty list without trying again.
          if (m_BackdropItems == null)
          {
            m_BackdropItems = new List<Prop.Item>();
            foreach (int ID in ms_BackdropItemIDs)
            {
              int itemIx = FindPropItem(ID);
              // A negative index from FindPropItem causes that ID to be skipped, so the backdrop
              // list just gets shorter and no error is raised.
              if (itemIx >= 0)
              {
                m_BackdropItems.Add( PropItems[itemIx]);
              }
            }
          }
          return m_BackdropItems;
        }
      }

      #endregion

      public override List<Prop.Item> LightItems
      {
        get
        {
          // Returns the static list itself, not a copy. No service call or availability check is
          // involved, so lights are available even when the service is not.
          return ms_LightItems;
        }
      }

      public override List<Prop.Item> EffectItems
      {
        get
        {
          // Like LightItems, this hands out the one static list, so changes made by any caller are
          // seen by all.
          return ms_EffectItems;
        }
      }

      #region Asset Texture Categories

      /// <summary>
      /// Texture Categories
      /// </summary>
      public override List<Asset.TextureCategory> TextureCategories
      {
        get 
        {
          // Same build-once pattern over the TextureCategories array. Visibility becomes true for
          // any nonzero integer.
          if (m_TextureCategories == null)
          {
            if (m_ApplicationData == null)
            {
              RetrieveApplicationData();
            }

            if (m_ApplicationData != null)
            {
              m_TextureCategories = new List<Asset.TextureCategory>();
              foreach (ApplicationTextureCategory texture in m_ApplicationData.TextureCategories)
              {
                Asset.TextureCategory textCat = new Asset.TextureCategory()
                {
                  ID = texture.CategoryID,
                  Name = texture.Name,
                  IsVisible = texture.IsVisible != 0,
                  ParentCategoryID = texture.ParentCategoryID
                };
                m_TextureCategories.Add(textCat);
              }
            }
          }
          return m_TextureCategories;
        }
      }

      #endregion

      #region Asset Texture Items

      public override List<Asset.TextureItem> TextureItems
      {
        get 
        {
          // Same build-once pattern. TextureLocation and IconLocation become Location and Icon
          // unchanged, and CategoryID is copied as sent.
          if (m_TextureItems == null)
          {
            if (m_ApplicationData == null)
            {
              RetrieveApplicationData();
            }

            if (m_ApplicationData != null)
            {
              m_TextureItems = new List<Asset.TextureItem>();
              foreach (ApplicationTextureItem texture in m_ApplicationData.TextureItems)
              {
                Asset.TextureItem textItem = new Asset.TextureItem()
                {
                  Location = texture.TextureLocation,
                  Icon = texture.IconLocation,
                  Name = texture.Name,
                  ID = texture.TextureID,
                  CategoryID = texture.CategoryID,
                  IsVisible = texture.IsVisible != 0
                };
                m_TextureItems.Add(textItem);
              }
            }
          }
          return m_TextureItems;
        }
      }

      #endregion

      #region Asset Sound Categories

      /// <summary>
      /// Sound Categories
      /// </summary>
      public override List<Asset.SoundCategory> SoundCategories
      {
        get 
        {
          // Same build-once pattern. Unlike texture categories, the source Type is carried over as
          // well.
          if (m_SoundCategories == null)
          {
            if (m_ApplicationData == null)
            {
              RetrieveApplicationData();
            }

            if (m_ApplicationData != null)
            {
              m_SoundCategories = new List<Asset.SoundCategory>();
              foreach (ApplicationSoundEffectCategory sound in m_ApplicationData.SoundCategories)
              {
                Asset.SoundCategory soundCat = new Asset.SoundCategory()
                {
                  ID = sound.CategoryID,
                  Name = sound.Name,
                  IsVisible = sound.IsVisible != 0,
                  ParentCategoryID = sound.ParentCategoryID,
                  Type = sound.Type
                };
                m_SoundCategories.Add(soundCat);
              }
            }
          }
          return m_SoundCategories;
        }
      }

      #endregion

      #region Asset Sound Items

      public override List<Asset.SoundItem> SoundItems
      {
        get 
        {
            // Same build-once pattern over SoundItems. ItemLocation becomes Location and SoundID
            // becomes ID.
            if (m_SoundItems == null)
            {
              if (m_ApplicationData == null)
              {
                RetrieveApplicationData();
              }

              if (m_ApplicationData != null)
              {
                m_SoundItems = new List<Asset.SoundItem>();
                foreach (ApplicationSoundEffectItem sound in m_ApplicationData.SoundItems)
                {
                  Asset.SoundItem soundItem = new Asset.SoundItem()
                  {
                    Location = sound.ItemLocation,
                    Name = sound.Name,
                    ID = sound.SoundID,
                    CategoryID = sound.CategoryID,
                    IsVisible = sound.IsVisible != 0
                  };
                  m_SoundItems.Add(soundItem);
                }
              }
            }
            return m_SoundItems;
        }
      }

      #endregion

      #region Animation Categories

      public override List<Animation.Category> AnimationCategories
      {
        get 
        {
            // Same build-once pattern, but the source is m_AnimationSystemData, which every
            // animation list shares. IsVisible is assigned straight from the source without a
            // nonzero test, and SkeletonID is stored as StyleID.
            if (m_AnimationCategories == null)
            {
              if (m_AnimationSystemData == null)
              {
                RetrieveAnimationData();
              }

              if (m_AnimationSystemData != null)
              {
                m_AnimationCategories = new List<Animation.Category>();
                foreach (ApplicationAnimationCategory category in m_AnimationSystemData.AnimationCategories)
                {
                  Animation.Category animCategory = new Animation.Category()
                  {
                    ID = category.CategoryID,
                    StyleID = category.SkeletonID,
                    Icon = category.IconName,
                    MoodID = category.MoodID,
                    IsVisible = category.IsVisible,
                    Name = category.Name,
                    SortOrder = category.SortOrder,
                    RequestType = category.RequestType
                  };
                  m_AnimationCategories.Add(animCategory);
                }
              }
            }
            return m_AnimationCategories;
        }
      }

      #endregion

      #region Animation Items

      public override List<Animation.Item> AnimationItems
      {
        get 
        {
            // Same pattern over AnimationItems. SkeletonID again becomes StyleID, so items and
            // categories line up through that value.
            if (m_AnimationItems == null)
            {
              if (m_AnimationSystemData == null)
              {
                RetrieveAnimationData();
              }

              if (m_AnimationSystemData != null)
              {
                m_AnimationItems = new List<Animation.Item>();
                foreach (ApplicationAnimationItem item in m_AnimationSystemData.AnimationItems)
                {
                  Animation.Item animItem = new Animation.Item()
                  {
                    CategoryID = item.CategoryID,
                    StyleID = item.SkeletonID,
                    ID = item.ID,
                    IsVisible = item.IsVisible,
                    Name = item.Name,
                    SortOrder = item.SortOrder
                  };
                  m_AnimationItems.Add(animItem);
                }
              }
            }
            return m_AnimationItems;
        }
      }

      #endregion

      #region Animation States

      public override List<Animation.State> AnimationStates
      {
        get
        {
          // Same pattern over AnimationStates. IconName becomes Icon, and SkeletonID keeps its
          // name.
          if (m_AnimationStates == null)
          {
            if (m_AnimationSystemData == null)
            {
              RetrieveAnimationData();
            }

            if (m_AnimationSystemData != null)
            {
              m_AnimationStates = new List<Animation.State>();
              foreach (ApplicationAnimationState state in m_AnimationSystemData.AnimationStates)
              {
                Animation.State animState = new Animation.State()
                {
                  SkeletonID = state.SkeletonID,
                  Icon = state.IconName,
                  ID = state.ID,
                  Name = state.Name
                };
                m_AnimationStates.Add(animState);
              }
            }
          }
          return m_AnimationStates;
        }
      }

      #endregion

      #region Animation KeepAlive States

      public override List<Animation.KeepAliveState> AnimationKeepAliveStates
      {
        get
        {
          // Same pattern over KeepAliveStates. Each entry carries an animation item ID, a mood ID
          // and a state ID, all copied as sent.
          if (m_AnimationKeepAliveStates == null)
          {
            if (m_AnimationSystemData == null)
            {
              RetrieveAnimationData();
            }

            if (m_AnimationSystemData != null)
            {
              m_AnimationKeepAliveStates = new List<Animation.KeepAliveState>();
              foreach (ApplicationAnimationKeepAliveState state in m_AnimationSystemData.KeepAliveStates)
              {
                Animation.KeepAliveState animState = new Animation.KeepAliveState()
                {
                  AnimationItemID = state.AnimationItemID,
                  MoodID = state.MoodID,
                  StateID = state.StateID
                };
                m_AnimationKeepAliveStates.Add(animState);
              }
            }
          }
          return m_AnimationKeepAliveStates;
        }
      }

      #endregion

      #region Animation Item Details

      public override List<Animation.ItemDetail> AnimationItemDetails
      {
        get 
        {
            // Same pattern over AnimItemDetails. NumberOfLoops becomes NumLoops, while
            // ReturnToIdle and StateID are copied without conversion.
            if (m_AnimationItemDetails == null)
            {
              if (m_AnimationSystemData == null)
              {
                RetrieveAnimationData();
              }

              if (m_AnimationSystemData != null)
              {
                m_AnimationItemDetails = new List<Animation.ItemDetail>();
                foreach (ApplicationAnimationItemDetails itemDetail in m_AnimationSystemData.AnimItemDetails)
                {
                  Animation.ItemDetail animItemDetail = new Animation.ItemDetail()
                  {
                    AnimationID = itemDetail.AnimationID,
                    ID = itemDetail.ID,
                    InternalName = itemDetail.InternalName,
                    NumLoops = itemDetail.NumberOfLoops,
                    ReturnToIdle = itemDetail.ReturnToIdle,
                    StateID = itemDetail.StateID
                  };
                  m_AnimationItemDetails.Add(animItemDetail);
                }
              }
            }
            return m_AnimationItemDetails; 
        }
      }

      #endregion

      #region Animation Moods

      public override List<Animation.Mood> AnimationMoods
      {
        get 
        {
            // Same pattern over Moods. HasLocomotion arrives as an integer and becomes true when
            // nonzero, and AnimationMoodID is kept alongside the record's own ID.
            if (m_AnimationMoods == null)
            {
              if (m_AnimationSystemData == null)
              {
                RetrieveAnimationData();
              }

              if (m_AnimationSystemData != null)
              {
                m_AnimationMoods = new List<Animation.Mood>();
                foreach (ApplicationAnimationMood mood in m_AnimationSystemData.Moods)
                {
                    Animation.Mood animMood = new Animation.Mood()
                    {
                      SkeletonID = mood.SkeletonID,
                      IconName = mood.IconName,
                      ID = mood.ID,
                      Name = mood.Name,
                      AnimationMoodID = mood.AnimationMoodID,
                      HasLocomotion = mood.HasLocomotion != 0
                    };
                  m_AnimationMoods.Add(animMood);
                }
              }
            }
            return m_AnimationMoods;
        }
      }

      #endregion

      #region Preset Items

      public override List<Preset.Item> PresetItems
      {
        get 
        {
            // Same build-once pattern over Presets. The profile goes through FixNewLine like the
            // prop and character profiles, and ObjectTypeID becomes ObjectType.
            if (m_PresetItems == null)
            {
              if (m_ApplicationData == null)
              {
                RetrieveApplicationData();
              }

              if (m_ApplicationData != null)
              {
                m_PresetItems = new List<Preset.Item>();
                foreach (ApplicationPreset preset in m_ApplicationData.Presets)
                {
                  Preset.Item presetItem = new Preset.Item()
                  {
                    Name = preset.Name,
                    ID = preset.PresetID,
                    ObjectType = preset.ObjectTypeID,
                    Profile = FixNewLine(preset.Profile),
                    IsVisible = preset.IsVisible != 0,
                    SortOrder = preset.SortOrder
                  };
                  m_PresetItems.Add(presetItem);
                }
              }
            }
            return m_PresetItems;
        }
      }

      #endregion

      #region Preset Scene Categories

      public override List<Preset.SceneCategory> PresetSceneCategories
      {
        get 
        {
            // Same pattern over PresetSceneCategories. Only ID, visibility and Name are taken.
            if (m_PresetSceneCategories == null)
            {
              if (m_ApplicationData == null)
              {
                RetrieveApplicationData();
              }

              if (m_ApplicationData != null)
              {
                m_PresetSceneCategories = new List<Preset.SceneCategory>();
                foreach (ApplicationPresetSceneCategory scene in m_ApplicationData.PresetSceneCategories)
                {
                  Preset.SceneCategory sceneCategory = new Preset.SceneCategory()
                  {
                    ID = scene.CategoryID,
                    IsVisible = scene.IsVisible != 0,
                    Name = scene.Name
                  };
                  m_PresetSceneCategories.Add(sceneCategory);
                }
              }
            }
            return m_PresetSceneCategories;
        }
      }

      #endregion

      #region Preset Scene Items

      public override List<Preset.SceneItem> PresetSceneItems
      {
        get 
        {
            // Same pattern over PresetSceneItems. Filename is stored unchanged.
            if (m_PresetSceneItems == null)
            {
              if (m_ApplicationData == null)
              {
                RetrieveApplicationData();
              }

              if (m_ApplicationData != null)
              {
                m_PresetSceneItems = new List<Preset.SceneItem>();
                foreach (ApplicationPresetSceneItem scene in m_ApplicationData.PresetSceneItems)
                {
                  Preset.SceneItem sceneItem = new Preset.SceneItem()
                  {
                    ID = scene.ID,
                    CategoryID = scene.CategoryID,
                    Filename = scene.Filename,
                    IsVisible = scene.IsVisible != 0,
                    Name = scene.Name
                  };
                  m_PresetSceneItems.Add(sceneItem);
                }
              }
            }
            return m_PresetSceneItems;
        }
      }

      #endregion

      /// <summary>
      /// Replaces every \n with \r\n and returns null or empty input unchanged; for example "A\nB"
      /// becomes "A\r\nB". Text that already contains \r\n gains an extra \r before the \n, because
      /// every \n is replaced.
      /// </summary>
      private static string FixNewLine(string text)
      {
        // The guard keeps Replace from being called on null, which would throw.
        if (!string.IsNullOrEmpty(text))
        {
          text = text.Replace("\n", "\r\n");
        }

        return text;
      }

      /// <summary>
      /// True when the client object exists. It says nothing about whether the server has answered;
      /// m_IsWebServiceAvailable tracks that.
      /// </summary>
      bool IsActive
      {
        get
        {
          return m_Service != null;
        }
      }

      /// <summary>
      /// Sets the next allowed attempt m_RetryMinutes from now, then doubles the delay for the
      /// following failure, capped at 15. Starting from 1, successive failures wait 1, 2, 4 and 8
      /// minutes, then 15 from then on, since 8 doubled is 16 and is cut to 15.
      /// </summary>
      void SetRetryTime()
      {
        m_RetryTime = DateTime.Now + TimeSpan.FromMinutes(m_RetryMinutes);
        m_RetryMinutes *= 2;
        if (m_RetryMinutes > 15)
        {
          m_RetryMinutes = 15;
        }
      }
      /// <summary>
      /// Only compares the stored time with the clock. It changes no state, so the caller decides
      /// what to do when it returns false.
      /// </summary>
      bool CanRetry()
      {
        return m_RetryTime <= DateTime.Now;
      }

      #region WebService data

      /// <summary>
      /// Native logging entry point in Garvelix.dll, called with a UTF-16 string using the cdecl
      /// convention. The DLL is loaded on the first call, so a missing DLL shows up at that call as
      /// DllNotFoundException.
      /// </summary>
      [DllImport("Garvelix.dll", EntryPoint = "appLog", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
      public static extern void appLog(String pString);
      /// <summary>
      /// Last values extracted by ParseResults. Each keeps its previous value when a later response
      /// lacks the matching span.
      /// </summary>
      string ResponsePlainText;
      string ResponseSignature;

      #region Parse Results
      /// <summary>
      /// Uses two case-insensitive regular expressions to pull the text of the span elements with
      /// id PlainText and Signature out of a response page. Only the first match of each is used.
      /// The capture [^&lt;]+ takes one or more characters up to the next '&lt;', so an empty span
      /// does not match. The id attribute must come right after "span " and be in double quotes.
      /// For example, &lt;span id="PlainText"&gt;abc&lt;/span&gt; sets ResponsePlainText to abc.
      /// </summary>
      void ParseResults(string results)
      {
        System.Text.RegularExpressions.Match pTxtMatch = System.Text.RegularExpressions.Regex.Match(results, @"span id=\""PlainText\"">([^<]+)</span>", 
          System.Text.RegularExpressions.RegexOptions.IgnoreCase);

        System.Text.RegularExpressions.Match sigMatch = System.Text.RegularExpressions.Regex.Match(results, @"span id=\""Signature\"">([^<]+)</span>", 
          System.Text.RegularExpressions.RegexOptions.IgnoreCase);

        if (pTxtMatch.Success)
        {
          // Groups[1] holds only the captured text, without the surrounding tags.
          ResponsePlainText = pTxtMatch.Groups[1].ToString();
        }
        if (sigMatch.Success)
        {
          ResponseSignature = sigMatch.Groups[1].ToString();
        }
      }
      #endregion

      /// <summary>
      /// The single client for every service call. It is null only if the constructor failed to
      /// create it.
      /// </summary>
      ApplicationService m_Service;
      CookieContainer m_Cookies;

      #region Is web service available?
      /// <summary>
      /// Tells if the webservice is currently available.
      /// </summary>
      /// <returns></returns>
      public bool IsAvailable()
      {
        // Returns the flag as last set and makes no call, so true can be stale until the next
        // service call fails.
        return m_IsWebServiceAvailable;
      }
      #endregion

      #region Call the web service

      #region Check version
      /// <summary>
      /// Return True if the version is ok, else false
      /// </summary>
      /// <returns></returns>
      public bool ValidateVersion()
      {
        // On an exception, including one from a null client, the error is logged, SetRetryTime
        // schedules the next allowed attempt and the service is marked unavailable. That disables
        // the Check methods until Login or Logout succeeds.
        try
        {
          bool mandatory;
          DateTime releaseDate;
          string URL;
          // The engine's version string is what the service checks, and the same string is shown
          // in the dialog.
          string version = Garvelix.Engine.Version;
          // mandatory, releaseDate and URL are out values filled by the service and passed
          // straight to the dialog.
          bool result = m_Service.ValidatedVersion(version, out mandatory, out releaseDate, out URL);
          // If there is an error contacting the URL then just continue so application can work
          // offline, otherwise show the result of ValidateVersion call
          if (result == false || mandatory == true)
          {
            // The using block disposes the form once the modal dialog closes.
            using (MessageForm validateVersionMessage = new MessageForm())
            {             
              validateVersionMessage.SetData(version,result,mandatory,releaseDate,URL);
              DialogResult prompt = validateVersionMessage.ShowDialog();
              // Only a non-OK dialog result makes the method return false. OK lets the caller
              // carry on even when the version was rejected or the update is mandatory.
              if ( prompt != DialogResult.OK )
              {
                return false;
              }
            }
          }
        }
        catch (Exception ex)
        {
          WebserviceHandler.appLog(ex.ToString());
          SetRetryTime();
          m_IsWebServiceAvailable = false;
        }
        return true;
      }
      #endregion

      /// <summary>
      /// Checks the web service if a new version is available.
      /// </summary>
      /// <returns>True if there is one.</returns>
      public bool IsUpdateAvailable(string appVersion, out string URL)
      {
        // A failed call returns false with URL set to null, so false means either no update or a
        // service error. Unlike Login, this leaves m_IsWebServiceAvailable unchanged.
        try
        {
          return m_Service.IsNewVersionAvailable(appVersion, out URL);
        }
        catch (Exception ex)
        {
          WebserviceHandler.appLog(ex.ToString());
          URL = null;
          return false;
        }
      }

      public bool Login(string userName, string password)
      {
        // Any reply, even a rejected login, marks the service available because the server
        // answered; only an exception marks it unavailable. This method and Logout are the only
        // ones that can set the flag back to true after a failure, which re-enables the Check
        // methods.
        try
        {
          bool isLogedIn = m_Service.LoginFunction(userName,password);
          m_IsWebServiceAvailable = true;
          return isLogedIn;
        }
        catch (Exception ex)
        {
          WebserviceHandler.appLog(ex.ToString());
        }
        m_IsWebServiceAvailable = false;
        return false;
      }

      public bool Logout()
      {
        // Same availability handling as Login: any answer sets the flag true, and an exception
        // sets it false and returns false.
        try
        {
          bool isLoggedOut = m_Service.LogoffFunction();
          m_IsWebServiceAvailable = true;
          return isLoggedOut;
        }
        catch (Exception ex)
        {
          WebserviceHandler.appLog(ex.ToString());
        }
        m_IsWebServiceAvailable = false;
        return false;
      }
      #endregion

      /// <summary>
      /// Retrieves an URL to an Easter Egg
      /// </summary>
      public string GetEasterEggUrl(int easterEggID)
      {
        // An exception is logged and turned into an empty string without touching the availability
        // flag. Whatever the service returns, including null, is passed through as is.
        try
        {
          return m_Service.GetEasterEggURL(easterEggID);
        }
        catch (Exception ex)
        {
          WebserviceHandler.appLog(ex.ToString());
        }
        return "";         
      }

      #endregion

      #region Online Props and Sets

      /// <summary>
      /// This is an iterator, so CheckOnlineProps does not run until enumeration starts. Each new
      /// enumeration checks the cache again and may fetch fresh data. New Category objects are
      /// built on every pass, so edits to them are not kept.
      /// </summary>
      public IEnumerable<Garvelix.Services.Data.Prop.Category> OnlinePropCategories
      {
        get
        {
          CheckOnlineProps();
          // Either the data object or its Categories array can be null, for example before any
          // successful fetch, and either case yields an empty sequence.
          if ( m_OnlinePropData != null && m_OnlinePropData.Categories != null)
          {
            foreach (ApplicationPropCategory category in m_OnlinePropData.Categories)
            {
              var prop = new Garvelix.Services.Data.Prop.Category()
              {
                ID = category.CategoryID,
                Name = category.Name,
                ParentCategoryID = category.ParentCategoryID,
                IsVisible = category.IsVisible != 0
              };
              yield return prop;
            }
          }
        }
      }

      /// <summary>
      /// Gives the valid index range for GetOnlinePropCategory, 0 to count minus 1, and returns 0
      /// when there is no data.
      /// </summary>
      public int GetNumOnlinePropCategories()
      {
        CheckOnlineProps();
        if (m_OnlinePropData != null && m_OnlinePropData.Categories != null)
        {
          return m_OnlinePropData.Categories.Length;
        }
        return 0;
      }

      /// <summary>
      /// Fills a caller-owned struct by ref for index-based access, writing only ID, Name and
      /// ParentCategoryID; other members keep what the caller passed in. The check bounds the index
      /// only from above, so a negative index throws IndexOutOfRangeException instead of returning
      /// false.
      /// </summary>
      public bool GetOnlinePropCategory(int propCategory, ref Garvelix.Services.Data.Prop.Category.Native outCategory)
      {
        CheckOnlineProps();
        if (m_OnlinePropData != null && m_OnlinePropData.Categories != null 
          && m_OnlinePropData.Categories.Length > propCategory)
        {
          outCategory.ID = m_OnlinePropData.Categories[propCategory].CategoryID;
          outCategory.Name = m_OnlinePropData.Categories[propCategory].Name;
          outCategory.ParentCategoryID = m_OnlinePropData.Categories[propCategory].ParentCategoryID;
          return true;
        }
        return false;
      }

      /// <summary>
      /// Iterator like OnlinePropCategories. Unlike PropItems, DefaultProfile is passed through
      /// without FixNewLine, so its line breaks are exactly as the service sent them.
      /// </summary>
      public IEnumerable<Garvelix.Services.Data.Prop.Item> OnlinePropItems
      {
        get
        {
          CheckOnlineProps();
          if (m_OnlinePropData != null && m_OnlinePropData.Items != null)
          {
            foreach (ApplicationPropItem item in m_OnlinePropData.Items)
            {
              Garvelix.Services.Data.Prop.Item prop = new Garvelix.Services.Data.Prop.Item()
              {
                ID = item.ItemID,
                Name = item.Name,
                Location = item.ItemLocation,
                Icon = item.IconLocation,
                CanBeStoodOn = item.bCanBeStoodOn,
                FloatsInAir = item.bFloatsInAir,
                IsVisible = item.bIsVisible,
                SortOrder = item.SortOrder,
                LegalRotator = item.LegalRotator,
                DefaultProfile = item.DefaultProfile
              };
              yield return prop;
            }
          }
        }
      }

      /// <summary>
      /// Matches the index range accepted by GetOnlinePropItem, and returns 0 when there is no
      /// data.
      /// </summary>
      public int GetNumOnlinePropItems()
      {
        CheckOnlineProps();
        if (m_OnlinePropData != null && m_OnlinePropData.Items != null)
        {
          return m_OnlinePropData.Items.Length;
        }
        return 0;
      }

      /// <summary>
      /// Copies six fields into the caller's struct. Other source members such as SortOrder,
      /// LegalRotator, bIsVisible and DefaultProfile are not copied. A negative index throws, as in
      /// GetOnlinePropCategory.
      /// </summary>
      public bool GetOnlinePropItem(int propItem, ref Garvelix.Services.Data.Prop.Item.Native outItem)
      {
        CheckOnlineProps();
        if (m_OnlinePropData != null && m_OnlinePropData.Items != null 
          && m_OnlinePropData.Items.Length > propItem)
        {
          outItem.CanBeStoodOn = m_OnlinePropData.Items[propItem].bCanBeStoodOn;
          outItem.FloatsInAir = m_OnlinePropData.Items[propItem].bFloatsInAir;
          outItem.Icon = m_OnlinePropData.Items[propItem].IconLocation;
          outItem.ID = m_OnlinePropData.Items[propItem].ItemID;
          outItem.Location = m_OnlinePropData.Items[propItem].ItemLocation;
          outItem.Name = m_OnlinePropData.Items[propItem].Name;
          return true;
        }
        return false;
      }

      /// <summary>
      /// Iterator over the online CategoryLinks. PropID becomes ItemID, and fresh objects are built
      /// on each enumeration.
      /// </summary>
      public IEnumerable<Garvelix.Services.Data.Prop.CategoryItemLink> OnlinePropCategoryItemLinks
      {
        get
        {
          CheckOnlineProps();
          if (m_OnlinePropData != null && m_OnlinePropData.CategoryLinks != null)
          {
            foreach (ApplicationPropCategoryLink item in m_OnlinePropData.CategoryLinks)
            {
              var itemLink = new Garvelix.Services.Data.Prop.CategoryItemLink()
              {
                CategoryID = item.CategoryID,
                ItemID = item.PropID
              };
              yield return itemLink;
            }
          }
        }
      }

      /// <summary>
      /// Matches the index range accepted by GetOnlinePropCategoryItemLink.
      /// </summary>
      public int GetNumOnlinePropCategoryItemLinks()
      {
        CheckOnlineProps();
        if (m_OnlinePropData != null && m_OnlinePropData.CategoryLinks != null)
        {
          return m_OnlinePropData.CategoryLinks.Length;
        }
        return 0;
      }

      /// <summary>
      /// Here the parameter named propItem indexes the CategoryLinks array, with the same
      /// upper-bound-only check as the other getters.
      /// </summary>
      public bool GetOnlinePropCategoryItemLink(int propItem, ref Garvelix.Services.Data.Prop.CategoryItemLink.Native outLink)
      {
        CheckOnlineProps();
        if (m_OnlinePropData != null && m_OnlinePropData.CategoryLinks != null 
          && m_OnlinePropData.CategoryLinks.Length > propItem)
        {
          outLink.CategoryID = m_OnlinePropData.CategoryLinks[propItem].CategoryID;
          outLink.ItemID = m_OnlinePropData.CategoryLinks[propItem].PropID;
          return true;
        }
        return false;
      }

      /// <summary>
      /// On the service side, set categories use the same prop category type, but they are exposed
      /// here as Preset.SceneCategory. IsVisible is always true because the source visibility is
      /// not read. Fetching goes through CheckOnlineSets, whose ten-minute cache is separate from
      /// the prop data.
      /// </summary>
      public IEnumerable<Garvelix.Services.Data.Preset.SceneCategory> OnlineSetCategories
      {
        get
        {
          CheckOnlineSets();
          if (m_OnlineSetData != null && m_OnlineSetData.Categories != null)
          {
            foreach (ApplicationPropCategory category in m_OnlineSetData.Categories)
            {
              var sceneCategory = new Preset.SceneCategory()
              {
                ID = category.CategoryID,
                Name = category.Name,
                ParentCategoryID = category.ParentCategoryID,
                IsVisible = true
              };
              yield return sceneCategory;
            }
          }
        }
      }

      /// <summary>
      /// Matches the index range accepted by GetOnlineSetCategory.
      /// </summary>
      public int GetNumOnlineSetCategories()
      {
        CheckOnlineSets();
        if (m_OnlineSetData != null && m_OnlineSetData.Categories != null)
        {
          return m_OnlineSetData.Categories.Length;
        }
        return 0;
      }

      /// <summary>
      /// Fills a Prop.Category.Native even though the enumerable form yields Preset.SceneCategory,
      /// so native callers use one struct type for both prop and set categories.
      /// </summary>
      public bool GetOnlineSetCategory(int propCategory, ref Garvelix.Services.Data.Prop.Category.Native outCategory)
      {
        CheckOnlineSets();
        if (m_OnlineSetData != null && m_OnlineSetData.Categories != null 
          && m_OnlineSetData.Categories.Length > propCategory)
        {
          outCategory.ID = m_OnlineSetData.Categories[propCategory].CategoryID;
          outCategory.Name =m_OnlineSetData.Categories[propCategory].Name;
          outCategory.ParentCategoryID = m_OnlineSetData.Categories[propCategory].ParentCategoryID;
          return true;
        }
        return false;
      }

      /// <summary>
      /// Only ID, Name, Location and Icon are copied, with IsVisible forced true. Other Prop.Item
      /// members keep their defaults.
      /// </summary>
      public IEnumerable<Garvelix.Services.Data.Prop.Item> OnlineSetItems
      {
        get
        {
          CheckOnlineSets();
          if (m_OnlineSetData != null && m_OnlineSetData.Items != null)
          {
            foreach (ApplicationPropItem item in m_OnlineSetData.Items)
            {
              var prop = new Garvelix.Services.Data.Prop.Item()
              {
                ID = item.ItemID,
                Name = item.Name,
                Location = item.ItemLocation,
                Icon = item.IconLocation,
                IsVisible = true
              };
              yield return prop;
            }
          }
        }
      }

      /// <summary>
      /// Matches the index range accepted by GetOnlineSetItem.
      /// </summary>
      public int GetNumOnlineSetItems()
      {
        CheckOnlineSets();
        if (m_OnlineSetData != null && m_OnlineSetData.Items != null)
        {
          return m_OnlineSetData.Items.Length;
        }
        return 0;
      }

      /// <summary>
      /// Writes only Icon, ID, Location and Name. Any other struct fields keep the values the
      /// caller passed in.
      /// </summary>
      public bool GetOnlineSetItem(int setItem, ref Garvelix.Services.Data.Prop.Item.Native outItem)
      {
        CheckOnlineSets();
        if (m_OnlineSetData != null && m_OnlineSetData.Items != null 
          && m_OnlineSetData.Items.Length > setItem)
        {
          outItem.Icon = m_OnlineSetData.Items[setItem].IconLocation;
          outItem.ID = m_OnlineSetData.Items[setItem].ItemID;
          outItem.Location = m_OnlineSetData.Items[setItem].ItemLocation;
          outItem.Name = m_OnlineSetData.Items[setItem].Name;          
          return true;
        }
        return false;
      }

      /// <summary>
      /// Iterator over the set CategoryLinks. PropID becomes ItemID, as for props.
      /// </summary>
      public IEnumerable<Garvelix.Services.Data.Prop.CategoryItemLink> OnlineSetCategoryItemLinks
      {
        get
        {
          CheckOnlineSets();
          if (m_OnlineSetData != null && m_OnlineSetData.CategoryLinks != null)
          {
            foreach (ApplicationPropCategoryLink item in m_OnlineSetData.CategoryLinks)
            {
              var itemLink = new Garvelix.Services.Data.Prop.CategoryItemLink()
              {
                CategoryID = item.CategoryID,
                ItemID = item.PropID
              };
              yield return itemLink;
            }
          }
        }
      }

      /// <summary>
      /// Matches the index range accepted by GetOnlineSetCategoryItemLink.
      /// </summary>
      public int GetNumOnlineSetCategoryItemLinks()
      {
        CheckOnlineSets();
        if (m_OnlineSetData != null && m_OnlineSetData.CategoryLinks != null)
        {
          return m_OnlineSetData.CategoryLinks.Length;
        }
        return 0;
      }

      /// <summary>
      /// Copies CategoryID and PropID into the caller's struct, with the same upper-bound-only
      /// index check.
      /// </summary>
      public bool GetOnlineSetCategoryItemLink(int setItem, ref Garvelix.Services.Data.Prop.CategoryItemLink.Native outItem)
      {
        CheckOnlineSets();
        if (m_OnlineSetData != null && m_OnlineSetData.CategoryLinks != null 
          && m_OnlineSetData.CategoryLinks.Length > setItem)
        {
          outItem.CategoryID = m_OnlineSetData.CategoryLinks[setItem].CategoryID;
          outItem.ItemID = m_OnlineSetData.CategoryLinks[setItem].PropID;
          return true;
        }
        return false;
      }      
      #endregion

      #region Online Payment Information

      /// <summary>
      /// Last online prop reply. It is kept after a failed refresh, so readers go on seeing the
      /// older data rather than nothing.
      /// </summary>
      OnlineData m_OnlinePropData = null;
      /// <summary>
      /// Time of the last successful prop fetch. Its default value never matters, because a null
      /// m_OnlinePropData forces the first fetch.
      /// </summary>
      DateTime m_OnlinePropDataTimeStamp;
      /// <summary>
      /// Last online set reply, kept after a failed refresh in the same way as the prop data.
      /// </summary>
      OnlineData m_OnlineSetData = null;
      DateTime m_OnlineSetDataTimeStamp;
      /// <summary>
      /// Fetched once by CheckPaymentInformation and never refreshed for the life of this handler.
      /// </summary>
      PaymentInformation m_PaymentInformation;

      /// <summary>
      /// Refetches the online prop data when there is none or it is more than ten minutes old. Data
      /// fetched at time T is reused by every call until T plus 10 minutes, and then the next call
      /// fetches again. Nothing is fetched while the service is marked unavailable, and a failure
      /// marks it unavailable, so after one error the cached data is served until Login or Logout
      /// restores the flag.
      /// </summary>
      void CheckOnlineProps()
      {
        try
        {
          if (m_IsWebServiceAvailable == true)
          {
            if (m_OnlinePropData == null || m_OnlinePropDataTimeStamp < DateTime.Now - 
              TimeSpan.FromMinutes(10)) 
            {
              // The timestamp is set only after the call returns, so a throwing call leaves both
              // the data and its time unchanged.
              m_OnlinePropData = m_Service.GetOnlinePropData();
              m_OnlinePropDataTimeStamp = DateTime.Now;
              m_IsWebServiceAvailable = true;
            }
          }
        }
        catch (Exception ex)
        {
          m_IsWebServiceAvailable = false;
          WebserviceHandler.appLog("Failed reading webservice with: " + ex);
        }
      }

      /// <summary>
      /// Same ten-minute cache and availability rules as CheckOnlineProps, kept separately for set
      /// data. A failure here also stops prop fetching, because both share the one flag.
      /// </summary>
      void CheckOnlineSets()
      {
        try
        {
          if (m_IsWebServiceAvailable == true)
          {
            if (m_OnlineSetData == null || m_OnlineSetDataTimeStamp < DateTime.Now - 
              TimeSpan.FromMinutes(10)) 
            {
              m_OnlineSetData = m_Service.GetOnlineSetData();
              m_OnlineSetDataTimeStamp = DateTime.Now;
            }
          }
        }
        catch (Exception ex)
        {
          WebserviceHandler.appLog("Failed reading webservice with: " + ex);
          m_IsWebServiceAvailable = false;
        }
      }

      /// <summary>
      /// Unlike props and sets, content packs are fetched only once, and a non-null array is never
      /// refreshed. The argument true is passed to GetContentPacks as is.
      /// </summary>
      void CheckContentPacks()
      {
        try
        {
          if (m_IsWebServiceAvailable == true)
          {
            if (m_ContentPacks == null)
            {
              m_ContentPacks = m_Service.GetContentPacks(true);
            }
          }
        }
        catch (Exception ex)
        {
          WebserviceHandler.appLog("Failed reading webservice with: " + ex);
          m_IsWebServiceAvailable = false;
        }
      }

      /// <summary>
      /// Fetches pricing once. A failure is logged and marks the service unavailable, and
      /// GetRenderCost then returns -1.
      /// </summary>
      void CheckPaymentInformation()
      {
        try
        {
          if (m_IsWebServiceAvailable == true)
          {
            if (m_PaymentInformation == null)
            {
              m_PaymentInformation = m_Service.GetPaymentInformation();
            }
          }
        }
        catch (Exception ex)
        {
          WebserviceHandler.appLog("Failed reading webservice with: " + ex);
          m_IsWebServiceAvailable = false;
        }
      }

      #region Render cost
      /// <summary>
      /// Works out the render cost for given parameters.
      /// Cost of rendering X seconds = X/60 * cost per minute, but never less than the minimum cost.
      /// </summary>
      /// <param name="width">Width of video</param>
      /// <param name="height">Height of video</param>
      /// <param name="licenceLevel">Licence level of person rendering</param>
      /// <param name="watermarked">True if video has to be watermarked</param>
      /// <param name="durationInMilliseconds">Length of video in milliseconds.</param>
      /// <param name="currency">Currency of the returned cost</param>
      /// <returns></returns>
      public float GetRenderCost(int durationInMilliseconds, int width, int height, bool watermarked = false, int licenceLevel = (int)LicenceLevels.Standard, int currency = (int)Currency.Sterling)
      {
        // Finds the first pricing row whose width, height, licence level and watermark flag all
        // equal the arguments, takes that row's per-minute price in the requested currency, and
        // scales it by the duration. Returns -1 when pricing could not be fetched, when no row
        // matches, or when the currency is not one of the three handled.
        CheckPaymentInformation();
        if (m_PaymentInformation != null)
        {
          if ((m_PaymentInformation.items != null))
          {
            foreach (var info in m_PaymentInformation.items)
            {
              // Rows are checked in order and the first exact match wins. Later rows with the same
              // key are ignored.
              if ((info.Width == width) && (info.Height == height) &&
                  (info.LicenceLevel == licenceLevel) &&
                  (info.Watermarked == watermarked))
              {
                // The -1 stays when the currency is none of Sterling, Dollars or Euros, and the
                // check below returns it.
                float costPerSec = -1;
                switch (currency)
                {
                  case (int)Currency.Sterling:
                    costPerSec = info.CostPerMinuteSterling;
                    break;
                  case (int)Currency.Dollars:
                    costPerSec = info.CostPerMinuteDollars;
                    break;
                  case (int)Currency.Euros:
                    costPerSec = info.CostPerMinuteEuros;
                    break;
                }
                // A zero or negative rate is returned as is, without the MinimumCost floor, so a
                // zero-priced row gives 0 rather than 1.
                if (costPerSec <= 0)
                {
                  return costPerSec;
                }
                // Converts milliseconds to minutes, multiplies by the per-minute rate held in
                // costPerSec, then raises the result to at least MinimumCost. For example, 90000
                // ms at 2.0 gives 90000 × 2 / 1000 / 60 = 3.0, and 20000 ms at 2.0 gives about
                // 0.667, which is returned as 1.
                return Math.Max(durationInMilliseconds * costPerSec / 1000 / 60, MinimumCost);
              }
            }
          }
        }
        return -1;
      }
      #endregion

      #region Licence
      public ActivationRequestResult RequestLicenceActivation(string activationKey, string macAddress, out string licenceData)
      {
        // Unlike the other service calls, a failure here is not logged and does not change
        // m_IsWebServiceAvailable.
        try
        {
          // The service result is converted to ActivationRequestResult by a cast, so it maps onto
          // that enum by number. licenceData comes straight from the service's out parameter.
          return (ActivationRequestResult)m_Service.GetLicenceFile(activationKey, macAddress, out licenceData);

        }
        catch
        {
          // Any exception is reported as Unknown, with licenceData set to an empty string so the out
          // parameter is always assigned.
          licenceData = "";
          return Garvelix.Services.Website.ActivationRequestResult.Unknown;
        }
      }
      #endregion
      #endregion

      /// <summary>
      /// Raw service data objects that the catalogue getters convert. Each group of getters checks
      /// only its own source before building.
      /// </summary>
      ApplicationCharacterData m_CharacterSystemData;
      ApplicationData m_ApplicationData;
      ApplicationAnimationSystemData m_AnimationSystemData;
      /// <summary>
      /// Filled once by CheckContentPacks and then reused by every RetrieveContentPackData call.
      /// </summary>
      ApplicationContentPack[] m_ContentPacks;

      /// <summary>
      /// Converted lists. Each stays null until its getter first finds source data, and is then
      /// kept for the handler's lifetime.
      /// </summary>
      List<Character.Style> m_CharacterStyles;
      List<Character.DefaultProfile> m_CharacterDefaultProfiles;
      List<Character.AnimationButton> m_CharacterAnimationButtons;
      List<Character.ItemCategory> m_CharacterItemCategories;
      List<Character.Item> m_CharacterItems;
      List<Character.ItemProfile> m_CharacterItemProfiles;
      List<Character.ItemMesh> m_CharacterItemMeshes;
      List<Character.ItemGroup> m_CharacterItemGroups;

      List<Prop.Category> m_PropCategories;
      List<Prop.Item> m_PropItems;
      List<Prop.CategoryItemLink> m_PropCategoryItemLinks;
      /// <summary>
      /// Holds the same Prop.Item objects as m_PropItems, not copies.
      /// </summary>
      List<Prop.Item> m_BackdropItems;

      List<Asset.TextureCategory> m_TextureCategories;
      List<Asset.TextureItem> m_TextureItems;

      List<Asset.SoundCategory> m_SoundCategories;
      List<Asset.SoundItem> m_SoundItems;

      List<Preset.Item> m_PresetItems;
      List<Preset.SceneCategory> m_PresetSceneCategories;
      List<Preset.SceneItem> m_PresetSceneItems;

      List<Animation.Category> m_AnimationCategories;
      List<Animation.Item> m_AnimationItems;
      List<Animation.State> m_AnimationStates;
      List<Animation.KeepAliveState> m_AnimationKeepAliveStates;
      List<Animation.ItemDetail> m_AnimationItemDetails;
      List<Animation.Mood> m_AnimationMoods;

      /// <summary>
      /// Created on the first read of ContentPackData, before any fetch is attempted.
      /// </summary>
      ContentPack.Data m_AllContent;
      #endregion
  }
}
